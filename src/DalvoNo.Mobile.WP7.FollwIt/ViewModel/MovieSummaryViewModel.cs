/*
 * Shows one movie's summary and whether the signed-in user owns and has seen it, and lets the user
 * toggle both. A SelectedMovieChangedMessage starts Load, which records the movie id, fetches the
 * summary through AgFx's DataManager and then asks follw.it for the user's stats; each toggle
 * posts the matching action and then reloads the stats. Every post goes through PostMovieAction,
 * which sends the user name, the hashed password and the stored movie id as JSON, and passes the
 * parsed reply on unless the service reports an error. Load turns the progress indicator on, and
 * the indicator goes off when the stats arrive or a step fails.
 */
using System;
using System.Windows;
using AgFx;
using DalvoNo.Mobile.WP7.FollwIt.Framework;
using DalvoNo.Mobile.WP7.FollwIt.Messages;
using DalvoNo.Mobile.WP7.FollwIt.Model;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json.Linq;
using WindowsPhonePostClient;
using WP7Contrib.Services.Navigation;
using WP7Contrib.Services.Settings;
using WP7Contrib.Services.Storage;

namespace DalvoNo.Mobile.WP7.FollwIt.ViewModel
{
    public class MovieSummaryViewModel : ViewModelBaseWp7
    {
        #region Fields

        /// <summary>
        /// Id of the movie last passed to Load. PostMovieAction sends it, so the toggles act on
        /// whichever movie was loaded last. It is 0 until the first message arrives.
        /// </summary>
        private int _movieID;

        #endregion

        #region Properties

        public RelayCommand ToggleOwnCommand { get; private set; }

        public RelayCommand ToggleSeenCommand { get; private set; }

        /// <summary>
        /// The <see cref="MovieSummary" /> property's name.
        /// </summary>
        public const string MovieSummaryPropertyName = "MovieSummary";

        private MovieSummary _movieSummary;

        public MovieSummary MovieSummary
        {
            get
            {
                return _movieSummary;
            }

            set
            {
                SetPropertyAndNotify(ref _movieSummary, value, MovieSummaryPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="IsOwned" /> property's name.
        /// </summary>
        public const string IsOwnedPropertyName = "IsOwned";

        private bool _isOwned;

        public bool IsOwned
        {
            get
            {
                return _isOwned;
            }

            set
            {
                SetPropertyAndNotify(ref _isOwned, value, IsOwnedPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="IsSeen" /> property's name.
        /// </summary>
        public const string IsSeenPropertyName = "IsSeen";

        private bool _isSeen;

        public bool IsSeen
        {
            get
            {
                return _isSeen;
            }

            set
            {
                SetPropertyAndNotify(ref _isSeen, value, IsSeenPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="ProgressIndicatorVisible" /> property's name.
        /// </summary>
        public const string ProgressIndicatorVisiblePropertyName = "ProgressIndicatorVisible";

        private bool _progressIndicatorVisible;

        public bool ProgressIndicatorVisible
        {
            get
            {
                return _progressIndicatorVisible;
            }

            set
            {
                SetPropertyAndNotify(ref _progressIndicatorVisible, value, ProgressIndicatorVisiblePropertyName);
            }
        }

        #endregion

        #region CTORs

        public MovieSummaryViewModel(INavigationService navigationService, IStorageService storageService, IStoreSettings settingsService, IMessenger messenger)
            : base(navigationService, storageService, settingsService, messenger)
        {
            // Posts the opposite of the current state: if IsOwned is true it posts uncollection,
            // otherwise collection. IsOwned is not flipped here; the new value comes back from the
            // server through LoadUserStats.
            this.ToggleOwnCommand = new RelayCommand(() =>
            {
                this.PostMovieAction(this.IsOwned ? RestAction.PostMovieUncollection : RestAction.PostMovieCollection, result => this.LoadUserStats());
            });

            this.ToggleSeenCommand = new RelayCommand(() =>
            {
                this.PostMovieAction(this.IsSeen ? RestAction.PostMovieUnwatched : RestAction.PostMovieWatched, result => this.LoadUserStats());
            });

            // Every selection message reloads this view model for the movie it names.
            this.MessengerInstance.Register<SelectedMovieChangedMessage>(this, (message) =>
            {
                this.Load(message.MovieID);
            });
        }

        #endregion

        #region Private Methods

        private void Load(int movieID)
        {
            // Stored before any request because LoadUserStats and the toggles read _movieID rather
            // than taking the id as an argument.
            _movieID = movieID;
            this.ProgressIndicatorVisible = true;

            // AgFx may answer from its cache. The stats request starts only after the summary
            // arrives, so the indicator stays on across both requests.
            DataManager.Current.Load<agfxMovieSummaryViewModel>(movieID,
                vm =>
                {
                    this.MovieSummary = vm.MovieSummary;
                    this.LoadUserStats();
                },
                ex =>
                {
                    this.ProgressIndicatorVisible = false;
                    // Thrown inside the error callback, so the exception surfaces wherever
                    // DataManager invokes that callback, not at the caller of Load.
                    throw new FollwitException("Error while loading Movie Summary", ex);
                });
        }

        private void LoadUserStats()
        {
            this.PostMovieAction(RestAction.PostMovieUserstats, result =>
            {
                // in_collection and watched map to IsOwned and IsSeen. On the success path, this
                // is the only place the indicator is turned off.
                this.IsOwned = (bool)result["in_collection"];
                this.IsSeen = (bool)result["watched"];
                this.ProgressIndicatorVisible = false;
            });
        }

        private void PostMovieAction(RestAction action, Action<JObject> completed)
        {
            FollwItApi api = FollwItApi.GetInstance();
            // The password goes into the body only as FollwItApi's hash of it. The request body is
            // this object's JSON text, for example {"username": ..., "password": ..., "movie_id":
            // 42}.
            JObject jsonParams = new JObject(
                new JProperty("username", api.UserName),
                new JProperty("password", api.HashPassword(api.Password)),
                new JProperty("movie_id", _movieID));

            // The body is fixed at construction and the URL is given later to DownloadStringAsync;
            // the completion handler is attached in between so that it is in place before the
            // request starts.
            PostClient client = new PostClient(jsonParams.ToString());

            client.DownloadStringCompleted += (object sender, DownloadStringCompletedEventArgs e) =>
            {
                // On a transport failure the indicator is turned off and the exception is thrown
                // from the completion handler; completed is not called.
                if (e.Error != null)
                {
                    this.ProgressIndicatorVisible = false;
                    throw new FollwitException("Error while updating the movie on follw.it", e.Error);
                }

                JObject result = JObject.Parse(e.Result);
                // follw.it reports service errors inside a normal reply, with response set to
                // "error". The message is shown to the user and the chain stops there, so the
                // stats are not reloaded after a failed toggle.
                if ((string)result["response"] == "error")
                {
                    this.ProgressIndicatorVisible = false;
                    MessageBox.Show((string)result["message"], "follw.it", MessageBoxButton.OK);
                    return;
                }

                completed(result);
            };

            // Only the action changes the URL; every action receives the same body.
            client.DownloadStringAsync(new Uri(api.GetActionRestURI(action), UriKind.Absolute));
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Nothing is written to or read from storage when the app is deactivated or activated;
        /// _movieID and the summary are not kept.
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
