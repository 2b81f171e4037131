using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using DalvoNo.Mobile.WP7.FollwIt.ViewModel;
using Funq;
using GalaSoft.MvvmLight.Messaging;
using WP7Contrib.Common;
using WP7Contrib.Messaging;
using WP7Contrib.Services.Navigation;
using WP7Contrib.Services.Settings;
using WP7Contrib.Services.Storage;

namespace DalvoNo.Mobile.WP7.FollwIt
{
    /// <summary>
    /// The bootstrapper sets up all the dependencies for the application.
    /// We use a Ioc container, which is Funq, to handle our dependency injection.
    /// </summary>
    public class BootStrapper : IDisposable
    {
        private bool _disposed;

        /// <summary>
        /// Gets the container
        /// </summary>
        public Container Container { get; private set; }

        /// <summary>
        /// The container is built and fully registered here, so anything resolved after
        /// construction finds every type below.
        /// </summary>
        public BootStrapper()
        {
            //create our container
            Container = new Container();

            //configure it
            ConfigureContainer();
        }

        /// <summary>
        /// In this method we simply configure our container.
        /// We register all the types into the container.
        /// </summary>
        private void ConfigureContainer()
        {
            //register our messenger and navigation service into the container
            Container.Register<IMessenger>(c => new LastMessageReplayMessenger());
            // Funq runs this factory when the service is first resolved, not now, so RootFrame has
            // to exist before any view model is resolved.
            Container.Register<INavigationService>(c => new ApplicationFrameNavigationService(((App)Application.Current).RootFrame));

            // The storage factory captures this list, which holds this app's assembly and the
            // assembly that defines BaseModel.
            var assemblies = new List<Assembly>() { GetType().Assembly, typeof(BaseModel).Assembly };
            Container.Register<IStorageService>(c => new WP7Contrib.Services.Storage.StorageService(assemblies));
            Container.Register<IStoreSettings>(c => new SettingsStore());

            // Register the viewmodels. The constructor will figure out all of the resolved dependencies
            // above
            Container.Register<MainViewModel>(c => new MainViewModel(c.Resolve<INavigationService>(), c.Resolve<IStorageService>(), c.Resolve<IStoreSettings>(), c.Resolve<IMessenger>()));
            Container.Register<CollectionViewModel>(c => new CollectionViewModel(c.Resolve<INavigationService>(), c.Resolve<IStorageService>(), c.Resolve<IStoreSettings>(), c.Resolve<IMessenger>()));
            Container.Register<UserProfileViewModel>(c => new UserProfileViewModel(c.Resolve<INavigationService>(), c.Resolve<IStorageService>(), c.Resolve<IStoreSettings>(), c.Resolve<IMessenger>()));
            Container.Register<MovieSummaryViewModel>(c => new MovieSummaryViewModel(c.Resolve<INavigationService>(), c.Resolve<IStorageService>(), c.Resolve<IStoreSettings>(), c.Resolve<IMessenger>()));
            Container.Register<TVShowSummaryViewModel>(c => new TVShowSummaryViewModel(c.Resolve<INavigationService>(), c.Resolve<IStorageService>(), c.Resolve<IStoreSettings>(), c.Resolve<IMessenger>()));
            Container.Register<SettingsViewModel>(c => new SettingsViewModel(c.Resolve<INavigationService>(), c.Resolve<IStorageService>(), c.Resolve<IStoreSettings>(), c.Resolve<IMessenger>()));
        }

        /// <summary>
        /// Clearing Container makes a second Dispose do nothing; after disposal Container reads
        /// null.
        /// </summary>
        public void Dispose()
        {
            if (Container != null)
            {
                Container.Dispose();
                Container = null;
            }
        }
    }
}
