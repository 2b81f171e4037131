/*
 * Backs the profile page for the signed-in user. When the view loads, Load raises a change for
 * UserName, which is always read from the FollwItApi singleton. It then starts two AgFx loads, the
 * user's friends and the user's own stream, and stores each result as it arrives. The second load
 * starts without waiting for the first, so the answers can arrive in either order.
 */
using System.Collections.ObjectModel;
using AgFx;
using DalvoNo.Mobile.WP7.FollwIt.Framework;
using DalvoNo.Mobile.WP7.FollwIt.Model;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using WP7Contrib.Services.Navigation;
using WP7Contrib.Services.Settings;
using WP7Contrib.Services.Storage;

namespace DalvoNo.Mobile.WP7.FollwIt.ViewModel
{
    /// <summary>
    /// The signed-in user's profile: their friends and what they watched last.
    /// </summary>
    public class UserProfileViewModel : ViewModelBaseWp7
    {
        #region Commands

        public RelayCommand ViewLoadedCommand { get; private set; }

        #endregion

        #region Properties

        /// <summary>
        /// The <see cref="UserName" /> property's name.
        /// </summary>
        public const string UserNamePropertyName = "UserName";

        /// <summary>
        /// Not stored here, so a later change of the user name in FollwItApi reaches bindings only
        /// when UserNamePropertyName is raised, which Load does.
        /// </summary>
        public string UserName
        {
            get
            {
                return FollwItApi.GetInstance().UserName;
            }
        }

        /// <summary>
        /// The <see cref="Friends" /> property's name.
        /// </summary>
        public const string FriendsPropertyName = "Friends";

        private ObservableCollection<Friend> _friends;

        public ObservableCollection<Friend> Friends
        {
            get
            {
                return _friends;
            }

            set
            {
                SetPropertyAndNotify(ref _friends, value, FriendsPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="LastWatched" /> property's name.
        /// </summary>
        public const string LastWatchedPropertyName = "LastWatched";

        private StreamItem _lastWatched;

        public StreamItem LastWatched
        {
            get
            {
                return _lastWatched;
            }

            set
            {
                SetPropertyAndNotify(ref _lastWatched, value, LastWatchedPropertyName);
            }
        }

        #endregion

        #region CTORs

        public UserProfileViewModel(INavigationService navigationService, IStorageService storageService, IStoreSettings settingsService, IMessenger messenger)
            : base(navigationService, storageService, settingsService, messenger)
        {
            // Nothing is fetched in the constructor, so Friends and LastWatched stay null until
            // the page runs this command.
            this.ViewLoadedCommand = new RelayCommand(this.Load);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Loads the profile of the user signed in when the page is loaded.
        /// </summary>
        private void Load()
        {
            // Raised first so that bindings to UserName pick up the current name before the loads
            // start.
            this.RaisePropertyChanged(UserNamePropertyName);

            // The user name is the id, and AgFx builds the friends load context from it.
            DataManager.Current.Load<agfxFriendsViewModel>(this.UserName,
                vm =>
                {
                    this.Friends = vm.Friends;
                },
                ex =>
                {
                    throw new FollwitException("Error while loading Friends", ex);
                });

            // The stream load is keyed by a Friend. This one carries only the signed-in user's
            // name, so the result is the user's own stream.
            DataManager.Current.Load<agfxStreamViewModel>(new Friend() { UserName = this.UserName },
                vm =>
                {
                    this.LastWatched = vm.Stream;
                },
                ex =>
                {
                    throw new FollwitException("Error while loading Stream", ex);
                });
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Nothing is kept across tombstoning; the data comes back only when the page runs
        /// ViewLoadedCommand again.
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
