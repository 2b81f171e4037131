/*
 * Code-behind for a phone page that only builds its XAML-defined controls and adds no behaviour of
 * its own.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using DalvoNo.Mobile.WP7.FollwIt.Model;

namespace DalvoNo.Mobile.WP7.FollwIt.View
{
    public partial class TVShowSummaryPage : Microsoft.Phone.Controls.PhoneApplicationPage
    {
        public TVShowSummaryPage()
        {
            InitializeComponent();
        }
    }
}
