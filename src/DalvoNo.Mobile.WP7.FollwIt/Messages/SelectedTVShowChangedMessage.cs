/*
 * A messenger message with the id of the chosen TV show; TVShowSummaryViewModel loads that show
 * when it receives one.
 */
namespace DalvoNo.Mobile.WP7.FollwIt.Messages
{
    public class SelectedTVShowChangedMessage : BaseMessage
    {
        public int TVShowID { get; set; }

        public SelectedTVShowChangedMessage(int tvShowID)
        {
            TVShowID = tvShowID;
        }
    }
}
