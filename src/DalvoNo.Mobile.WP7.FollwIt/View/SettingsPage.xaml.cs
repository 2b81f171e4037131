/*
 * Code-behind of the settings page; it only builds the page from its markup.
 */
using Microsoft.Phone.Controls;

namespace DalvoNo.Mobile.WP7.FollwIt.View
{
    public partial class SettingsPage : PhoneApplicationPage
    {
        public SettingsPage()
        {
            InitializeComponent();
        }
    }
}
