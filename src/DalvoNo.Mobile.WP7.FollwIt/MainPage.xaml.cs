/*
 * Code-behind of the main page: it takes its MainViewModel from the DataContext that
 * InitializeComponent sets, passes each application bar button and menu click to the matching
 * command, and copies two view model properties onto the application bar as they change. The cast
 * and the subscription happen once, in the constructor, so the DataContext must already hold a
 * MainViewModel by then.
 */
using System;
using System.ComponentModel;
using DalvoNo.Mobile.WP7.FollwIt.ViewModel;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace DalvoNo.Mobile.WP7.FollwIt
{
    public partial class MainPage : PhoneApplicationPage
    {
        private readonly MainViewModel _viewModel;

        // Constructor
        public MainPage()
        {
            InitializeComponent();

            // This must come after InitializeComponent, which sets the DataContext; a null
            // DataContext makes the next line throw a NullReferenceException.
            _viewModel = (MainViewModel)DataContext;
            _viewModel.PropertyChanged += new PropertyChangedEventHandler(ViewModel_PropertyChanged);
        }

        // The application bar is not a Silverlight element and can't be bound: it follows the view model from here.
        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case MainViewModel.AppBarVisiblePropertyName:
                    ApplicationBar.IsVisible = _viewModel.AppBarVisible;
                    break;
                // The buttons at positions 1 and 2 are enabled or disabled together. The order of
                // the buttons in the page markup decides which buttons those are, and a bar with
                // fewer than three buttons makes this throw.
                case MainViewModel.PagingAppBarVisiblePropertyName:
                    ((ApplicationBarIconButton)ApplicationBar.Buttons[1]).IsEnabled = _viewModel.PagingAppBarVisible;
                    ((ApplicationBarIconButton)ApplicationBar.Buttons[2]).IsEnabled = _viewModel.PagingAppBarVisible;
                    break;
            }
        }

        private void RefreshButton_Click(object sender, EventArgs e)
        {
            _viewModel.RefreshCommand.Execute(null);
        }

        private void PreviousButton_Click(object sender, EventArgs e)
        {
            _viewModel.PreviousCommand.Execute(null);
        }

        private void NextButton_Click(object sender, EventArgs e)
        {
            _viewModel.NextCommand.Execute(null);
        }

        private void ProfileButton_Click(object sender, EventArgs e)
        {
            _viewModel.UserProfileCommand.Execute(null);
        }

        private void AboutMenuItem_Click(object sender, EventArgs e)
        {
            _viewModel.AboutCommand.Execute(null);
        }
    }
}
