/*
 * Wraps a failure in the app's own exception type, keeping its cause as the inner exception.
 */
using System;

namespace DalvoNo.Mobile.WP7.FollwIt.Framework
{
    public class FollwitException : Exception
    {
        public FollwitException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
