/*
 * A load context keyed by a TV show number; TVShowID casts the stored Identity back to int.
 */
using AgFx;

namespace DalvoNo.Mobile.WP7.FollwIt.Model
{
    public class TVShowSummaryLoadContext : LoadContext
    {
        public int TVShowID
        {
            get { return (int)Identity; }
        }
        public TVShowSummaryLoadContext(int tvShowID)
            : base(tvShowID)
        {
        }
    }
}
