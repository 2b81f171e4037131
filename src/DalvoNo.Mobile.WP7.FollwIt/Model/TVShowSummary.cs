/*
 * Carries one TV series as string properties, surfacing its poster through the ICoverItem Cover
 * member.
 */
namespace DalvoNo.Mobile.WP7.FollwIt.Model {
    public class TVShowSummary : ICoverItem {
        public string Follwit_series_id { get; set; }
        public string Thetvdb_series_id { get; set; }
        public string Series_name { get; set; }
        public string Overview { get; set; }
        public string Series_url { get; set; }
        public string Series_poster { get; set; }
        /// <summary>
        /// Read-only; it follows Series_poster and is null until that is set.
        /// </summary>
        public string Cover { get { return Series_poster; } }
    }
}
