/*
 * A messenger message that names the selected friend by user name; the name can also be changed
 * after construction.
 */
namespace DalvoNo.Mobile.WP7.FollwIt.Messages
{
    public class SelectedFriendChangedMessage : BaseMessage
    {
        public string UserName { get; set; }

        public SelectedFriendChangedMessage(string userName)
        {
            UserName = userName;
        }
    }
}
