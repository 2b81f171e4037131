/*
 * A load context for a user's profile, keyed only by user name.
 */
using System;

namespace DalvoNo.Mobile.WP7.FollwIt.Model
{
    public class UserProfileLoadContext : FollwItLoadContext
    {
        public UserProfileLoadContext(String userName)
            : base(userName)
        {
        }
    }
}
