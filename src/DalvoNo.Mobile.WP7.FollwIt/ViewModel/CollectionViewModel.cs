/*
 * Shows a user's or a friend's movie and TV show collections in two pivots, nine items per page,
 * with a progress indicator and paging commands. Load and Refresh each start two DataManager
 * requests, one per collection, keyed by SelectedFriend; each callback stores the returned
 * collection view model, slices a page into MovieCollection or TVShowCollection and sets its
 * loaded flag. A PropertyChanged handler watches both flags and hides the progress indicator once
 * both are true. Paging acts only on the pivot recorded by SelectPivotCommand. A
 * SelectedFriendChangedMessage, also sent on activation from the name saved at deactivation,
 * switches the friend and reloads from the first page.
 */
using AgFx;
using DalvoNo.Mobile.WP7.FollwIt.Framework;
using DalvoNo.Mobile.WP7.FollwIt.Messages;
using DalvoNo.Mobile.WP7.FollwIt.Model;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Phone.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WP7Contrib.Services.Navigation;
using WP7Contrib.Services.Settings;
using WP7Contrib.Services.Storage;

namespace DalvoNo.Mobile.WP7.FollwIt.ViewModel
{
    public class CollectionViewModel : ViewModelBaseWp7
    {
        #region Enumeration

        /// <summary>
        /// Member names are matched against the Name of the selected PivotItem, so they must equal
        /// the pivot item names used in the page.
        /// </summary>
        private enum PivotName
        {
            MoviePivotItem,
            TVShowPivotItem
        }

        private enum SelectedItem
        {
            Movie,
            TVShow
        }

        /// <summary>
        /// First resets the current pivot's page index to 0; Previous and Next move one page within
        /// the pivot named by _currentPivot and leave the other pivot alone.
        /// </summary>
        private enum PageMode
        {
            First,
            Previous,
            Next

        }

        #endregion

        /// <summary>
        /// Page size used by every Skip/Take; page n covers items 9n to 9n+8.
        /// </summary>
        const int _pageSize = 9;
        /// <summary>
        /// Zero-based page indexes, one per collection, so each pivot keeps its own position.
        /// </summary>
        private int _currentPageMovie;
        private int _currentPageTVShow;

        private PivotName _currentPivot;

        public string MoviePageName { get { return "movies"; } }
        public string TVPageName { get { return "tv shows"; } }

        /// <summary>
        /// Last results returned by DataManager; paging slices these in the load callbacks.
        /// </summary>
        private agfxMovieCollectionViewModel _movieCollectionVM;
        private agfxTVShowCollectionViewModel _tvShowCollectionVM;

        #region Properties and commands

        public RelayCommand RefreshCommand
        {
            get;
            private set;
        }

        public RelayCommand PreviousCommand
        {
            get;
            private set;
        }

        public RelayCommand NextCommand
        {
            get;
            private set;
        }

        public RelayCommand UserProfileCommand
        {
            get;
            private set;
        }

        public RelayCommand AboutCommand
        {
            get;
            private set;
        }

        public RelayCommand<int> MovieItemSelectedCommand
        {
            get;
            private set;
        }

        public RelayCommand<int> TVShowItemSelectedCommand
        {
            get;
            private set;
        }

        public RelayCommand<SelectionChangedEventArgs> SelectPivotCommand
        {
            get;
            private set;
        }

        public const string MovieCollectionPropertyName = "MovieCollection";
        private List<Movie> _movieCollection;
        public List<Movie> MovieCollection
        {
            get
            {
                return _movieCollection;
            }

            set
            {
                SetPropertyAndNotify(ref _movieCollection, value, MovieCollectionPropertyName);
            }
        }

        public const string TVShowCollectionPropertyName = "TVShowCollection";
        private List<TVShow> _tvShowCollection;
        public List<TVShow> TVShowCollection
        {
            get
            {
                return _tvShowCollection;
            }

            set
            {
                SetPropertyAndNotify(ref _tvShowCollection, value, TVShowCollectionPropertyName);
            }
        }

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

        public const string CollectionVisiblePropertyName = "CollectionVisible";
        private Visibility _collectionVisible = Visibility.Collapsed;
        public Visibility CollectionVisible
        {
            get
            {
                return _collectionVisible;
            }

            set
            {
                SetPropertyAndNotify(ref _collectionVisible, value, CollectionVisiblePropertyName);
            }
        }

        public const string SelectedFriendPropertyName = "SelectedFriend";
        private string _selectedFriend = string.Empty;
        public string SelectedFriend
        {
            get
            {
                // An empty or null stored name falls back to the logged-in user's name, so the
                // property is never empty while a user name exists.
                return (!string.IsNullOrEmpty(_selectedFriend)) ? _selectedFriend : FollwItApi.GetInstance().UserName;
            }

            set
            {
                SetPropertyAndNotify(ref _selectedFriend, value, SelectedFriendPropertyName);
                // ApplicationTitle is built from SelectedFriend, so bindings to it must be told to
                // re-read.
                RaisePropertyChanged(ApplicationTitlePropertyName);
            }
        }

        public const string ApplicationTitlePropertyName = "ApplicationTitle";
        private string _applicationTitle = string.Empty;
        public string ApplicationTitle
        {
            get
            {
                // Example: an app title of "follwit" and friend "bob" give "FOLLWIT BOB".
                return Coding4Fun.Phone.Controls.Data.PhoneHelper.GetAppAttribute("Title").ToUpper() + " " + SelectedFriend.ToUpper();
            }

        }

        public const string IsMovieCollectionLoadedPropertyName = "IsMovieCollectionLoaded";
        private bool _isMovieCollectionLoaded = false;
        public bool IsMovieCollectionLoaded
        {
            get
            {
                return _isMovieCollectionLoaded;
            }

            set
            {
                SetPropertyAndNotify(ref _isMovieCollectionLoaded, value, IsMovieCollectionLoadedPropertyName);
            }
        }

        public const string IsTVShowCollectionLoadedPropertyName = "IsTVShowCollectionLoaded";
        private bool _isTVShowCollectionLoaded = false;
        public bool IsTVShowCollectionLoaded
        {
            get
            {
                return _isTVShowCollectionLoaded;
            }

            set
            {
                SetPropertyAndNotify(ref _isTVShowCollectionLoaded, value, IsTVShowCollectionLoadedPropertyName);
            }
        }



        #endregion

        public CollectionViewModel(INavigationService navigationService, IStorageService storageService, IStoreSettings settingsService, IMessenger messenger) :
            base(navigationService, storageService, settingsService, messenger)
        {
            RefreshCommand = new RelayCommand(() => Refresh());
            // Previous and Next go through Load with false, so the lists stay visible while the
            // page changes; both collections are requested again each time.
            PreviousCommand = new RelayCommand(() => Load(false, PageMode.Previous));
            NextCommand = new RelayCommand(() => Load(false, PageMode.Next));
            UserProfileCommand = new RelayCommand(() => navigationService.Navigate(ViewModelLocator.UserProfilePageUri));

            MovieItemSelectedCommand = new RelayCommand<int>((int movieID) => ItemSelected(movieID, SelectedItem.Movie));
            TVShowItemSelectedCommand = new RelayCommand<int>((int tvShowID) => ItemSelected(tvShowID, SelectedItem.TVShow));

            // Assumes the first added item is a PivotItem whose Name parses to a PivotName; the
            // stored value decides which collection Previous and Next will page.
            SelectPivotCommand = new RelayCommand<SelectionChangedEventArgs>((SelectionChangedEventArgs args) => _currentPivot = Framework.Enum<PivotName>.Parse(((PivotItem)args.AddedItems[0]).Name, true));            

            AboutCommand = new RelayCommand(() => NavigationService.Navigate(new Uri("/YourLastAboutDialog;component/AboutPage.xaml", UriKind.Relative)));

            // On a friend change the name is stored first, because Load keys both requests on
            // SelectedFriend, then both collections restart at page 0 with the lists hidden.
            MessengerInstance.Register<SelectedFriendChangedMessage>(this, (SelectedFriendChangedMessage selectedFriend) => 
            {
                SelectedFriend = selectedFriend.UserName;
                Load(true, PageMode.First);
            });

            // Attached before the initial Load so the loaded flags it sets are seen and can turn
            // the progress indicator off.
            PropertyChanged += new PropertyChangedEventHandler(CollectionViewModel_PropertyChanged);

            Load(true, PageMode.First);
        }

        private void CollectionViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Each flag is set true by its own callback, success or failure; the indicator hides
            // only after both requests have finished, whichever ends last.
            if (e.PropertyName == IsMovieCollectionLoadedPropertyName || e.PropertyName == IsTVShowCollectionLoadedPropertyName)
            {
                if (IsMovieCollectionLoaded && IsTVShowCollectionLoaded)
                {
                    ProgressIndicatorVisible = false;
                }
            }
        }

        /// <summary>
        /// Resets both flags and shows the progress indicator, then starts the movie and TV show
        /// requests; their callbacks may finish in any order. When triggerCollectionVisibility is
        /// true the lists are collapsed until the first callback completes.
        /// </summary>
        private void Load(bool triggerCollectionVisibility, PageMode pageMode = PageMode.First)
        {
            if (triggerCollectionVisibility)
            {
                CollectionVisible = Visibility.Collapsed;
            }

            ProgressIndicatorVisible = true;
            IsMovieCollectionLoaded = false;
            IsTVShowCollectionLoaded = false;

            DataManager.Current.Load<agfxMovieCollectionViewModel>(SelectedFriend,
                vm =>
                {
                    _movieCollectionVM = vm;
                    switch (pageMode)
                    {
                        case PageMode.First:
                            // First page: at most nine items, fewer if the collection is shorter,
                            // and the page index goes back to 0.
                            MovieCollection = _movieCollectionVM.Movies.Select(movie => movie).Take(_pageSize).ToList();
                            _currentPageMovie = 0;
                            break;
                        case PageMode.Previous:
                            if (_currentPivot == PivotName.MoviePivotItem)
                            {
                                // Already on the first page: the first nine items are shown again
                                // and the index stays at 0.
                                if (_currentPageMovie == 0)
                                {
                                    MovieCollection = _movieCollectionVM.Movies.Select(movie => movie).Take(_pageSize).ToList();

                                }
                                else
                                {

                                    _currentPageMovie = --_currentPageMovie;
                                    // Example: moving back from page 2 sets the index to 1 and
                                    // shows items 9 to 17.
                                    MovieCollection = _movieCollectionVM.Movies.Select(movie => movie).Skip(_pageSize * _currentPageMovie).Take(_pageSize).ToList();

                                }
                            }

                            break;
                        case PageMode.Next:
                            if (_currentPivot == PivotName.MoviePivotItem)
                            {
                                // The index is advanced before the bounds check. Example with 20
                                // movies: page 1 shows items 9 to 17, page 2 shows items 18 and
                                // 19, and a further Next gives 27 >= 20, so the index returns to 2
                                // and the list stays as is.
                                _currentPageMovie = ++_currentPageMovie;
                                // With exactly 18 movies, page 2 starts at 18 >= 18, so Next stops
                                // at page 1 rather than showing an empty page.
                                if ((_pageSize * _currentPageMovie) >= _movieCollectionVM.Movies.Count)
                                {
                                    _currentPageMovie = --_currentPageMovie;
                                }
                                else
                                {
                                    MovieCollection = _movieCollectionVM.Movies.Select(movie => movie).Skip(_pageSize * _currentPageMovie).Take(_pageSize).ToList();

                                }
                            }
                            break;

                    }

                    // Set even when the pivot check skipped paging, so the progress indicator can
                    // still turn off.
                    IsMovieCollectionLoaded = true;
                    if (triggerCollectionVisibility)
                    {
                        CollectionVisible = Visibility.Visible;
                    }
                },
                ex =>
                {
                    // The flag is set before throwing so that a failed request still lets the
                    // progress indicator be hidden once the other request finishes.
                    IsMovieCollectionLoaded = true;
                    throw new FollwitException("Error while loading Movie Collection", ex);
                }
            );


            // Same paging rules as the movie request, applied to the TV show collection with its
            // own page index.
            DataManager.Current.Load<agfxTVShowCollectionViewModel>(SelectedFriend,
                vm =>
                {
                    _tvShowCollectionVM = vm;
                    switch (pageMode)
                    {
                        case PageMode.First:
                            TVShowCollection = _tvShowCollectionVM.TVShows.Select(tvShow => tvShow).Take(_pageSize).ToList();
                            _currentPageTVShow = 0;
                            break;
                        case PageMode.Previous:
                            if (_currentPivot == PivotName.TVShowPivotItem)
                            {
                                if (_currentPageTVShow == 0)
                                {
                                    TVShowCollection = _tvShowCollectionVM.TVShows.Select(tvShow => tvShow).Take(_pageSize).ToList();
                                }
                                else
                                {
                                    _currentPageTVShow = --_currentPageTVShow;
                                    TVShowCollection = _tvShowCollectionVM.TVShows.Select(tvShow => tvShow).Skip(_pageSize * _currentPageTVShow).Take(_pageSize).ToList();
                                }

                            }
                            break;
                        case PageMode.Next:
                            if (_currentPivot == PivotName.TVShowPivotItem)
                            {
                                _currentPageTVShow = ++_currentPageTVShow;
                                // Example with 10 shows: Next from page 0 gives 9 < 10 and shows
                                // the single item 9; another Next gives 18 >= 10 and keeps page 1.
                                if ((_pageSize * _currentPageTVShow) >= _tvShowCollectionVM.TVShows.Count)
                                {
                                    _currentPageTVShow = --_currentPageTVShow;
                                }
                                else
                                {
                                    TVShowCollection = _tvShowCollectionVM.TVShows.Select(tvShow => tvShow).Skip(_pageSize * _currentPageTVShow).Take(_pageSize).ToList();
                                }
                            }
                            break;
                    }

                    IsTVShowCollectionLoaded = true;
                    if (triggerCollectionVisibility)
                    {
                        CollectionVisible = Visibility.Visible;
                    }
                },
                ex =>
                {
                    IsTVShowCollectionLoaded = true;
                    throw new FollwitException("Error while loading TVShow Collection", ex);
                }
            );
        }

        /// <summary>
        /// Asks DataManager to refresh both collections for SelectedFriend instead of loading them,
        /// and always returns each to its first page. The lists stay visible, since
        /// CollectionVisible is not touched here.
        /// </summary>
        private void Refresh()
        {
            ProgressIndicatorVisible = true;
            IsMovieCollectionLoaded = false;
            IsTVShowCollectionLoaded = false;

            DataManager.Current.Refresh<agfxMovieCollectionViewModel>(SelectedFriend,
                vm =>
                {
                    _movieCollectionVM = vm;
                    MovieCollection = _movieCollectionVM.Movies.Select(movie => movie).Take(_pageSize).ToList();
                    _currentPageMovie = 0;
                    IsMovieCollectionLoaded = true;
                },
                ex =>
                {
                    IsMovieCollectionLoaded = true;
                    throw new FollwitException("Error while refreshing Movie Collection", ex);
                }
            );

            DataManager.Current.Refresh<agfxTVShowCollectionViewModel>(SelectedFriend,
                vm =>
                {
                    _tvShowCollectionVM = vm;
                    TVShowCollection = _tvShowCollectionVM.TVShows.Select(tvShow => tvShow).Take(_pageSize).ToList();
                    _currentPageTVShow = 0;
                    IsTVShowCollectionLoaded = true;
                },
                ex =>
                {
                    IsTVShowCollectionLoaded = true;
                    throw new FollwitException("Error while refreshing TVShow Collection", ex);
                }
            );
        }

        /// <summary>
        /// Navigates to the matching summary page, then sends the chosen id in a movie or TV show
        /// message.
        /// </summary>
        private void ItemSelected(int itemID, SelectedItem type)
        {
            switch (type)
            {
                case SelectedItem.Movie:
                    NavigationService.Navigate(ViewModelLocator.MovieSummaryPageUri);
                    MessengerInstance.Send(new SelectedMovieChangedMessage(itemID));
                    break;
                case SelectedItem.TVShow:
                    NavigationService.Navigate(ViewModelLocator.TVShowSummaryPageUri);
                    MessengerInstance.Send(new SelectedTVShowChangedMessage(itemID));
                    break;
            }
        }

        /// <summary>
        /// Reads the friend name saved at deactivation and sends it as a
        /// SelectedFriendChangedMessage; the handler registered in the constructor then sets
        /// SelectedFriend and reloads from page 0.
        /// </summary>
        protected override void IsBeingActivated(IStorage storage)
        {
            MessengerInstance.Send(new SelectedFriendChangedMessage(storage.Read<string>(SelectedFriendPropertyName)));
        }

        protected override void IsBeingDeactivated(IStorage storage)
        {
            // Saves the backing field, not the property, so an empty value is stored when no
            // friend was chosen, and the getter falls back to the user name again on return.
            storage.Write(SelectedFriendPropertyName, _selectedFriend);
        }

    }
}
