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
        private readonly List<ViewModelBaseWp7> _viewModels = new List<ViewModelBaseWp7>();
        private bool _isActivated;

        public MainViewModel Main
        {
            get { return this.Made(_bootStrapper.Container.Resolve<MainViewModel>()); }
        }

        public CollectionViewModel Collection
        {
            get { return this.Made(_bootStrapper.Container.Resolve<CollectionViewModel>()); }
        }

        public SettingsViewModel Settings
        {
            get { return this.Made(_bootStrapper.Container.Resolve<SettingsViewModel>()); }
        }

        public UserProfileViewModel UserProfile
        {
            get { return this.Made(_bootStrapper.Container.Resolve<UserProfileViewModel>()); }
        }

        public MovieSummaryViewModel MovieSummary
        {
            get { return this.Made(_bootStrapper.Container.Resolve<MovieSummaryViewModel>()); }
        }

        public TVShowSummaryViewModel TVShowSummary
        {
            get { return this.Made(_bootStrapper.Container.Resolve<TVShowSummaryViewModel>()); }
        }

        /// <summary>
        /// Keeps the view models that the pages made, and hands the state saved when the app was tombstoned to those
        /// made after it was activated.
        /// </summary>
        private T Made<T>(T viewModel) where T : ViewModelBaseWp7
        {
            if (!_viewModels.Contains(viewModel))
            {
                _viewModels.Add(viewModel);
                if (_isActivated)
                {
                    viewModel.Activate();
                }
            }

            return viewModel;
        }

        public void Activate()
        {
            _isActivated = true;
            foreach (ViewModelBaseWp7 viewModel in _viewModels)
            {
                viewModel.Activate();
            }
        }

        public void Deactivate()
        {
            foreach (ViewModelBaseWp7 viewModel in _viewModels)
            {
                viewModel.Deactivate();
            }
        }
    }
}
