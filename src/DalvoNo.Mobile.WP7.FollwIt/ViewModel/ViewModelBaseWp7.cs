using System.Collections.Generic;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using WP7Contrib.Services.Navigation;
using WP7Contrib.Services.Settings;
using WP7Contrib.Services.Storage;

namespace DalvoNo.Mobile.WP7.FollwIt.ViewModel
{
    /// <summary>
    /// The base of the app's view models: the services from the container, and the state that a view model keeps
    /// in transient storage, under its own name, while the app is tombstoned.
    /// </summary>
    public abstract class ViewModelBaseWp7 : ViewModelBase
    {
        protected ViewModelBaseWp7(INavigationService navigationService, IStorageService storageService, IStoreSettings settingsService, IMessenger messenger)
            : base(messenger)
        {
            this.NavigationService = navigationService;
            this.StorageService = storageService;
            this.SettingsService = settingsService;
        }

        protected INavigationService NavigationService { get; private set; }

        protected IStorageService StorageService { get; private set; }

        protected IStoreSettings SettingsService { get; private set; }

        public void Activate()
        {
            this.IsBeingActivated(this.StorageService.OpenTransient(this.GetType().Name));
        }

        public void Deactivate()
        {
            this.IsBeingDeactivated(this.StorageService.OpenTransient(this.GetType().Name));
        }

        protected abstract void IsBeingActivated(IStorage storage);

        protected abstract void IsBeingDeactivated(IStorage storage);

        protected void SetPropertyAndNotify<T>(ref T field, T value, string propertyName)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return;
            }

            field = value;
            this.RaisePropertyChanged(propertyName);
        }
    }
}
