/*
 * Holds one movie's details and exposes its cover through a small interface that other
 * cover-bearing items can share.
 */
using Newtonsoft.Json.Linq;
using WP7Contrib.Common;

namespace DalvoNo.Mobile.WP7.FollwIt.Model
{
    interface ICoverItem
    {
        string Cover { get; }
    }

    public class Movie: ICoverItem
    {
        /// <summary>
        /// Read-only alias; setting Follwit_movie_id changes it.
        /// </summary>
        public int MovieID {
            get
            {
                return Follwit_movie_id;
            }
        }
        public int Follwit_movie_id { get; set; }
        public string Title { get; set; }
        public int Year { get; set; }
        public string URL { get; set; }
        public string Cover { get; set; }
    }
}
