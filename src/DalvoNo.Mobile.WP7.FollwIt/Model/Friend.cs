/*
 * Plain data holder for a friend's user name and avatar value.
 */
namespace DalvoNo.Mobile.WP7.FollwIt.Model
{
    public class Friend
    {
        public string UserName { get; set; }

        public string Avatar { get; set; }
    }
}
