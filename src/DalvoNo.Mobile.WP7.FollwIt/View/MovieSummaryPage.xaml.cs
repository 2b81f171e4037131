/*
 * Page code-behind whose constructor only loads the page's XAML through InitializeComponent.
 */
using System.Windows;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace DalvoNo.Mobile.WP7.FollwIt.View
{
    public partial class MovieSummaryPage : PhoneApplicationPage
    {
        // Constructor
        public MovieSummaryPage()
        {
            InitializeComponent();
        }
    }
}
