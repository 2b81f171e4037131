/*
 * A plain holder for a response status string and its accompanying message.
 */
namespace DalvoNo.Mobile.WP7.FollwIt.Model
{
    public class FollwitAPIResponse
    {
        public string Response { get; set; }

        public string Message { get; set; }
    }
}
