/*
 * Generic wrapper over Enum.Parse returning T directly; ignores case unless told otherwise.
 */
using System;

namespace DalvoNo.Mobile.WP7.FollwIt.Framework
{
    public static class Enum<T>
    {
        public static T Parse(string value, bool ignoreCase = true)
        {
            return (T)Enum.Parse(typeof(T), value, ignoreCase);
        }
    }
}
