/*
 * Code-behind of the profile page; it only builds the page from its markup.
 */
using Microsoft.Phone.Controls;

namespace DalvoNo.Mobile.WP7.FollwIt.View
{
    public partial class UserProfilePage : PhoneApplicationPage
    {
        public UserProfilePage()
        {
            InitializeComponent();
        }
    }
}
