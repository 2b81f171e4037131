/*
 * Base of the messenger messages; Exception stays null unless a sender sets it.
 */
using System;

namespace DalvoNo.Mobile.WP7.FollwIt.Messages
{
    public class BaseMessage
    {
        public Exception Exception { get; set; }
    }
}
