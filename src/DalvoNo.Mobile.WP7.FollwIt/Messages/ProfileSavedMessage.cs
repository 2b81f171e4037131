/*
 * Reports a profile save's outcome: the saved user name on success, otherwise the exception.
 */
namespace DalvoNo.Mobile.WP7.FollwIt.Messages
{
    public class ProfileSavedMessage : BaseMessage
    {
        public string UserName { get; set; }

        public ProfileSavedMessage(string userName)
        {
            UserName = userName;
        }

        /// <summary>
        /// On failure UserName stays null and the exception fills the inherited Exception property.
        /// </summary>
        public ProfileSavedMessage(System.Exception exception)
        {
            Exception = exception;
        }
    }
}
