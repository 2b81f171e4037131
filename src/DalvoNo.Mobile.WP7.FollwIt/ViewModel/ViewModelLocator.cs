/*
 * Hands out the app's view models, resolved from the BootStrapper's container, and remembers which
 * ones were asked for so that tombstoning covers only those. Deactivate lets each remembered view
 * model save its state, then writes their type names to transient storage under the locator's own
 * name. Activate reads those names back and, for each one, finds the property whose type has that
 * name and gets the view model through it, which records it again. It then lets that view model
 * restore its state. Every property asks the container on each access, so whether pages share one
 * instance depends on the container's registrations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using WP7Contrib.Services.Storage;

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

        /// <summary>
        /// Key of the array of view model type names in the locator's transient storage.
        /// </summary>
        private const string ViewModelsKey = "ViewModels";

        private readonly BootStrapper _bootStrapper = new BootStrapper();
        /// <summary>
        /// Made checks Contains before adding, so the same instance is listed once; two different
        /// instances of one type are both listed.
        /// </summary>
        private readonly List<ViewModelBaseWp7> _viewModels = new List<ViewModelBaseWp7>();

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

        private IStorage Storage
        {
            // Opened under this class's own name, so the list stays apart from each view model's
            // storage, which ViewModelBaseWp7 opens under the view model's type name.
            get { return _bootStrapper.Container.Resolve<IStorageService>().OpenTransient(this.GetType().Name); }
        }

        /// <summary>
        /// Keeps the view models that the pages made, so that only those are tombstoned.
        /// </summary>
        private T Made<T>(T viewModel) where T : ViewModelBaseWp7
        {
            // Contains uses the view model's Equals. With reference equality, repeated property
            // reads of the same instance do not grow the list.
            if (!_viewModels.Contains(viewModel))
            {
                _viewModels.Add(viewModel);
            }

            return viewModel;
        }

        /// <summary>
        /// Makes the view models that were tombstoned again, before any page asks for them, and hands each its saved state.
        /// </summary>
        public void Activate()
        {
            // A null read is treated as no names, so nothing is activated.
            foreach (string name in this.Storage.Read<string[]>(ViewModelsKey) ?? new string[0])
            {
                // Matches by short type name, for example "MainViewModel" to the Main property.
                // Single throws if no property, or more than one, has that type name. Reading the
                // property goes through Made, so the view model is listed again.
                PropertyInfo property = this.GetType().GetProperties().Single(p => p.PropertyType.Name == name);
                ((ViewModelBaseWp7)property.GetValue(this, null)).Activate();
            }
        }

        public void Deactivate()
        {
            foreach (ViewModelBaseWp7 viewModel in _viewModels)
            {
                // Each view model saves its own state first. The names are written afterwards, in
                // the order the view models were first asked for.
                viewModel.Deactivate();
            }

            this.Storage.Write(ViewModelsKey, _viewModels.Select(viewModel => viewModel.GetType().Name).ToArray());
        }
    }
}
