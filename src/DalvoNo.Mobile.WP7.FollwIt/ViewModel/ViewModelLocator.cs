using System;
using System.Collections.Generic;

namespace DalvoNo.Mobile.WP7.FollwIt.ViewModel
{
    /// <summary>
    /// The pages bind their view models through this locator, which the App holds under the resource key Locator.
    /// </summary>
    public class ViewModelLocator
    {
        public static readonly Uri MainPageUri = new Uri("/MainPage.xaml", UriKind.Relative);
        public static readonly Uri CollectionPageUri = new Uri("/View/CollectionPage.xaml", UriKind.Relative);
        public static readonly Uri SettingsPageUri = new Uri("/View/SettingsPage.xaml", UriKind.Relative);
        public static readonly Uri UserProfilePageUri = new Uri("/View/UserProfilePage.xaml", UriKind.Relative);
        public static readonly Uri MovieSummaryPageUri = new Uri("/View/MovieSummaryPage.xaml", UriKind.Relative);
        public static readonly Uri TVShowSummaryPageUri = new Uri("/View/TVShowSummaryPage.xaml", UriKind.Relative);

        private readonly BootStrapper _bootStrapper = new BootStrapper();

        public MainViewModel Main
        {
            get { return _bootStrapper.Container.Resolve<MainViewModel>(); }
        }

        public CollectionViewModel Collection
        {
            get { return _bootStrapper.Container.Resolve<CollectionViewModel>(); }
        }

        public SettingsViewModel Settings
        {
            get { return _bootStrapper.Container.Resolve<SettingsViewModel>(); }
        }

        public UserProfileViewModel UserProfile
        {
            get { return _bootStrapper.Container.Resolve<UserProfileViewModel>(); }
        }

        public MovieSummaryViewModel MovieSummary
        {
            get { return _bootStrapper.Container.Resolve<MovieSummaryViewModel>(); }
        }

        public TVShowSummaryViewModel TVShowSummary
        {
            get { return _bootStrapper.Container.Resolve<TVShowSummaryViewModel>(); }
        }

        private IEnumerable<ViewModelBaseWp7> ViewModels
        {
            get { return new ViewModelBaseWp7[] { Main, Collection, Settings, UserProfile, MovieSummary, TVShowSummary }; }
        }

        public void Activate()
        {
            foreach (ViewModelBaseWp7 viewModel in ViewModels)
            {
                viewModel.Activate();
            }
        }

        public void Deactivate()
        {
            foreach (ViewModelBaseWp7 viewModel in ViewModels)
            {
                viewModel.Deactivate();
            }
        }
    }
}
