/*
 * A load context keyed by movie id: the id is boxed as the identity and unboxed again by MovieID.
 */
using AgFx;

namespace DalvoNo.Mobile.WP7.FollwIt.Model
{
    public class MovieSummaryLoadContext : LoadContext
    {
        public int MovieID
        {
            get { return (int)Identity; }
        }
        public MovieSummaryLoadContext(int movieID)
            : base(movieID)
        {
        }
    }
}
