/*
 * A TV show entry with title, year, link and cover, usable wherever an ICoverItem is expected.
 */
using WP7Contrib.Common;
using AgFx;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace DalvoNo.Mobile.WP7.FollwIt.Model
{
    public class TVShowItem : ICoverItem
    {
        /// <summary>
        /// A read-only alias that returns Follwit_show_id.
        /// </summary>
        public int ShowID
        {
            get
            {
                return Follwit_show_id;
            }
        }
        public int Follwit_show_id { get; set; }
        public string Title { get; set; }
        public int Year { get; set; }
        public string URL { get; set; }
        public string Cover { get; set; }
    }
}
