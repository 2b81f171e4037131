/*
 * Edits the follw.it user name and password that the FollwItApi singleton holds. The constructor
 * seeds both properties from the singleton. SaveCommand writes them back to it, persists them in
 * the settings store, sends a ProfileSavedMessage and starts authentication. The completion
 * handler unsubscribes itself. It shows a request error or the server's message in a message box;
 * on success it sends an AuthenticateComplete notification and navigates back.
 */
using System;
using System.Windows;
using DalvoNo.Mobile.WP7.FollwIt.Messages;
using DalvoNo.Mobile.WP7.FollwIt.Model;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using WindowsPhonePostClient;
using WP7Contrib.Services.Navigation;
using WP7Contrib.Services.Settings;
using WP7Contrib.Services.Storage;

namespace DalvoNo.Mobile.WP7.FollwIt.ViewModel
{
    public class SettingsViewModel : ViewModelBaseWp7
    {
        #region Properties

        public RelayCommand SaveCommand { get; private set; }

        /// <summary>
        /// The <see cref="UserName" /> property's name.
        /// </summary>
        public const string UserNamePropertyName = "UserName";

        private string _userName = string.Empty;

        public string UserName
        {
            get
            {
                return _userName;
            }

            set
            {
                // SetPropertyAndNotify skips the assignment and the PropertyChanged event when the
                // new string equals the current one, so setting the same text twice raises the
                // event once.
                SetPropertyAndNotify(ref _userName, value, UserNamePropertyName);
            }
        }

        /// <summary>
        /// The <see cref="Password" /> property's name.
        /// </summary>
        public const string PasswordPropertyName = "Password";

        private string _password = string.Empty;

        public string Password
        {
            get
            {
                return _password;
            }

            set
            {
                SetPropertyAndNotify(ref _password, value, PasswordPropertyName);
            }
        }

        #endregion

        #region CTORs

        public SettingsViewModel(INavigationService navigationService, IStorageService storageService, IStoreSettings settingsService, IMessenger messenger)
            : base(navigationService, storageService, settingsService, messenger)
        {
            // Seeding from the singleton makes the page show the credentials already in use;
            // before any Save these are whatever FollwItApi started with.
            this.UserName = FollwItApi.GetInstance().UserName;
            this.Password = FollwItApi.GetInstance().Password;

            this.SaveCommand = new RelayCommand(() =>
            {
                this.Save();
            });
        }

        #endregion

        #region Private Methods

        private void Save()
        {
            FollwItApi.GetInstance().UserName = this.UserName;
            FollwItApi.GetInstance().Password = this.Password;
            // The keys Follwit.UserName and Follwit.Password are what a later launch must read to
            // restore the credentials, so renaming them here alone loses saved values.
            this.SettingsService.AddOrUpdate("Follwit.UserName", this.UserName);
            this.SettingsService.AddOrUpdate("Follwit.Password", this.Password);
            // The profile message is sent before authentication and whatever its outcome, so
            // listeners see the new name even if the server then rejects the password.
            this.MessengerInstance.Send(new ProfileSavedMessage(this.UserName));

            // Subscribe first, then start the request; the handler removes itself when the answer
            // arrives.
            FollwItApi.GetInstance().AuthenticateCompleted += this.FollwItApi_AuthenticateCompleted;
            FollwItApi.GetInstance().AuthenticateAsync();
        }

        private void FollwItApi_AuthenticateCompleted(object sender, EventArgs e)
        {
            FollwItApi.GetInstance().AuthenticateCompleted -= this.FollwItApi_AuthenticateCompleted;

            // The cast expects the post client's DownloadStringCompletedEventArgs; any other
            // EventArgs type throws InvalidCastException here.
            DownloadStringCompletedEventArgs args = (DownloadStringCompletedEventArgs)e;
            // With Error set there is no usable Result, so the message is shown and
            // deserialization is skipped.
            if (args.Error != null)
            {
                MessageBox.Show(args.Error.Message, "follw.it", MessageBoxButton.OK);
                return;
            }

            FollwitAPIResponse response = JsonConvert.DeserializeObject<FollwitAPIResponse>(args.Result);
            // Only the exact string "success" counts; any other Response, such as "error", shows
            // the server's Message and keeps the user on this page to correct the credentials.
            if (response.Response == "success")
            {
                this.MessengerInstance.Send(new NotificationMessage("AuthenticateComplete"));
                this.NavigationService.GoBack();
            }
            else
            {
                MessageBox.Show(response.Message, "follw.it", MessageBoxButton.OK);
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Nothing to restore or save on tombstoning: the credentials live in FollwItApi and the
        /// settings store, not in transient storage.
        /// </summary>
        protected override void IsBeingActivated(IStorage storage)
        {
        }

        protected override void IsBeingDeactivated(IStorage storage)
        {
        }

        #endregion
    }
}
