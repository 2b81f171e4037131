/*
 * An AgFx load context keyed by user name: the name is stored as the identity and read back by
 * casting, so the identity is always a string.
 */
using System;
using AgFx;

namespace DalvoNo.Mobile.WP7.FollwIt.Model
{
    public class FollwItLoadContext : LoadContext
    {
        public string UserName
        {
            get { return (string)Identity; }
        }

        public FollwItLoadContext(String userName)
            : base(userName)
        {
        }
    }
}
