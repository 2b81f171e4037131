/*
 * A load context for a user's movie collection, keyed only by user name.
 */
using System;

namespace DalvoNo.Mobile.WP7.FollwIt.Model
{
    public class MovieCollectionLoadContext : FollwItLoadContext
    {
        public MovieCollectionLoadContext(String userName)
            : base(userName)
        {
        }
    }
}
