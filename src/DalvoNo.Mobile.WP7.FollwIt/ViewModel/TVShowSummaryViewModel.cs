/*
 * Shows one TV show's summary. A SelectedTVShowChangedMessage carries the show id, and Load
 * fetches the summary through AgFx's DataManager and publishes it as TVShowDetail. The progress
 * indicator is on from the request until the result or the error arrives. The view model keeps no
 * id and sends no follow-up requests.
 */
using AgFx;
using DalvoNo.Mobile.WP7.FollwIt.Framework;
using DalvoNo.Mobile.WP7.FollwIt.Messages;
using DalvoNo.Mobile.WP7.FollwIt.Model;
using GalaSoft.MvvmLight.Messaging;
using WP7Contrib.Services.Navigation;
using WP7Contrib.Services.Settings;
using WP7Contrib.Services.Storage;

namespace DalvoNo.Mobile.WP7.FollwIt.ViewModel
{
    public class TVShowSummaryViewModel : ViewModelBaseWp7
    {
        #region Properties

        /// <summary>
        /// The <see cref="TVShowDetail" /> property's name.
        /// </summary>
        public const string TVShowDetailPropertyName = "TVShowDetail";

        private TVShowSummary _tvShowDetail;

        public TVShowSummary TVShowDetail
        {
            get
            {
                return _tvShowDetail;
            }

            set
            {
                SetPropertyAndNotify(ref _tvShowDetail, value, TVShowDetailPropertyName);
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

        public TVShowSummaryViewModel(INavigationService navigationService, IStorageService storageService, IStoreSettings settingsService, IMessenger messenger)
            : base(navigationService, storageService, settingsService, messenger)
        {
            // Each message starts a new load. If a second message comes before the first load
            // answers, whichever answer arrives last sets TVShowDetail.
            this.MessengerInstance.Register<SelectedTVShowChangedMessage>(this, (message) =>
            {
                this.Load(message.TVShowID);
            });
        }

        #endregion

        #region Private Methods

        private void Load(int tvShowID)
        {
            this.ProgressIndicatorVisible = true;

            // The id is handed to AgFx, which builds the load context from it and may answer from
            // its cache without a request.
            DataManager.Current.Load<agfxTVShowSummaryViewModel>(tvShowID,
                vm =>
                {
                    this.TVShowDetail = vm.TVShowDetail;
                    this.ProgressIndicatorVisible = false;
                },
                ex =>
                {
                    this.ProgressIndicatorVisible = false;
                    // The indicator is turned off before throwing, because the exception leaves
                    // through the error callback and nothing here catches it.
                    throw new FollwitException("Error while loading TV Show Summary", ex);
                });
        }

        #endregion

        #region Overrides

        /// <summary>
        /// No state is saved on deactivation or restored on activation, so TVShowDetail is not
        /// kept.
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
