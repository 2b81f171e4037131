/*
 * A load context keyed by a friend's user name that also keeps the Friend; a null friend throws.
 */
namespace DalvoNo.Mobile.WP7.FollwIt.Model
{
    public class StreamLoadContext : FollwItLoadContext
    {
        public Friend Friend { get; private set; }

        public StreamLoadContext(Friend friend)
            : base(friend.UserName)
        {
            Friend = friend;
        }
    }
}
