/*
 * Code-behind of the collection page: each application bar click runs the matching command of the
 * CollectionViewModel in the page's DataContext. The view model is read again on every click
 * rather than stored.
 */
using System;
using DalvoNo.Mobile.WP7.FollwIt.ViewModel;
using Microsoft.Phone.Controls;

namespace DalvoNo.Mobile.WP7.FollwIt.View
{
    public partial class CollectionPage : PhoneApplicationPage
    {
        public CollectionPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Cast on every access, so a null DataContext or one of another type fails only when a
        /// button is clicked.
        /// </summary>
        private CollectionViewModel ViewModel
        {
            get { return (CollectionViewModel)DataContext; }
        }

        private void RefreshButton_Click(object sender, EventArgs e)
        {
            ViewModel.RefreshCommand.Execute(null);
        }

        private void PreviousButton_Click(object sender, EventArgs e)
        {
            ViewModel.PreviousCommand.Execute(null);
        }

        private void NextButton_Click(object sender, EventArgs e)
        {
            ViewModel.NextCommand.Execute(null);
        }

        private void ProfileButton_Click(object sender, EventArgs e)
        {
            ViewModel.UserProfileCommand.Execute(null);
        }

        private void AboutMenuItem_Click(object sender, EventArgs e)
        {
            ViewModel.AboutCommand.Execute(null);
        }
    }
}
