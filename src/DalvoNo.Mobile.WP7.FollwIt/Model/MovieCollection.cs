/*
 * Holds the data shapes for a user's TV show and movie collections: a load context built from a
 * user name, and two item classes whose Json.NET-mapped properties hold the parsed fields. Each
 * item exposes a read-only Cover taken from its own image field, so code written against
 * ICoverItem can handle both kinds of item alike.
 */
using AgFx;
using DalvoNo.Mobile.WP7.FollwIt.Framework;
using Newtonsoft.Json;
using System;

namespace DalvoNo.Mobile.WP7.FollwIt.Model
{
    public class TVShowCollectionLoadContext : FollwItLoadContext
    {
        public TVShowCollectionLoadContext(String userName)
            : base(userName)
        {
        }

    }

    public class TVShow : ICoverItem
    {
        /// <summary>
        /// Marked JsonIgnore so this alias of Follwit_series_id is not written to JSON.
        /// </summary>
        [JsonIgnore]
        public int TVShowID { get { return Follwit_series_id; } }
        public int Follwit_series_id { get; set; }
        /// <summary>
        /// Nullable, so a show with no such ID stays null rather than 0.
        /// </summary>
        public int? Thetvdb_series_id { get; set; }
        public string Series_name { get; set; }
        public string Series_url { get; set; }
        public string Series_poster { get; set; }
        [JsonIgnore]
        public string Cover
        {
            get
            {
                return Series_poster;
            }
        }
    }


    public class MovieSummary :ICoverItem
    {
        public string Movie_id { get; set; }
        public string Original_title { get; set; }
        public string Translated_title { get; set; }
        public string Tagline { get; set; }
        public int Year { get; set; }
        public string Url { get; set; }
        public string Cover_image { get; set; }
        public string Certification { get; set; }
        public string Spoken_language { get; set; }
        public int Runtime { get; set; }
        public string Summary { get; set; }
        /// <summary>
        /// Nullable, so an unrated movie reads as null instead of 0.
        /// </summary>
        public Double? Average_rating { get; set; }
        public int Rating_count { get; set; }

        public int? Movie_rank { get; set; }
        public string Genres { get; set; }


        /// <summary>
        /// Ignored by Json.NET because it only mirrors Cover_image.
        /// </summary>
        [JsonIgnore]
        public string Cover
        {
            get
            {
                return Cover_image;
            }
        }
    }
}
