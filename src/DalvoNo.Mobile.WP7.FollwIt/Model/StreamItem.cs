/*
 * Groups a friend with a movie and a TV show, and any of these may be absent.
 */
using System;
using AgFx;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WP7Contrib.Common;


namespace DalvoNo.Mobile.WP7.FollwIt.Model
{
    public class StreamItem
    {
        public Friend Friend { get; set; }

        public Movie WatchedMovie { get; set; }

        public TVShow WatchedTVShow { get; set; }

        /// <summary>
        /// True only when all three references are null, so an item with any single part set counts
        /// as present.
        /// </summary>
        public bool IsNull
        {
            get
            {
                return Object.ReferenceEquals(Friend, null) &&
                    Object.ReferenceEquals(WatchedMovie, null) &&
                    Object.ReferenceEquals(WatchedTVShow, null);
            }
        }
    }
}
