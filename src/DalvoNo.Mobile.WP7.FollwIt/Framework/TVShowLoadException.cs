/*
 * A narrower FollwitException that adds no members, so any catch of FollwitException also catches
 * it.
 */
using System;

namespace DalvoNo.Mobile.WP7.FollwIt.Framework
{
    public class TVShowLoadException : FollwitException
    {
        public TVShowLoadException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
