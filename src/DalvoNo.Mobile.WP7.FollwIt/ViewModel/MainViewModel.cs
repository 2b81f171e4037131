/*
 * Drives the phone app's main pivot page: it holds the signed-in user's credentials, shows paged
 * movie and TV show collections for the selected friend (or for the user), and builds a stream of
 * friends' activity. The constructor wires commands and messenger handlers, reads saved
 * credentials into the shared FollwItApi instance, and starts Load when both user name and
 * password are present. Load, and Refresh for a forced reload, fire three independent AgFx
 * DataManager requests whose callbacks fill the bound collections and each set a "loaded" flag. A
 * PropertyChanged handler hides the progress indicator once all three flags are true. Paging and
 * pivot selection share the page indexes and _currentPivot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AgFx;
using DalvoNo.Mobile.WP7.FollwIt.Framework;
using DalvoNo.Mobile.WP7.FollwIt.Messages;
using DalvoNo.Mobile.WP7.FollwIt.Model;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Phone.Controls;
using WP7Contrib.Services.Navigation;
using WP7Contrib.Services.Settings;
using WP7Contrib.Services.Storage;
using Coding4Fun.Phone.Controls.Data;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace DalvoNo.Mobile.WP7.FollwIt.ViewModel
{
    public class MainViewModel : ViewModelBaseWp7
    {
        #region Fields

        /// <summary>
        /// Number of items shown per page in both the movie and the TV show lists; page N shows
        /// items N*9 through N*9+8 of the full collection.
        /// </summary>
        private int _pageSize = 9;
        /// <summary>
        /// Last full collection view models returned by DataManager; paging slices these with
        /// Skip/Take, so they must be set by a First load before Previous or Next can work.
        /// </summary>
        private agfxMovieCollectionViewModel _movieCollectionVM;
        private agfxTVShowCollectionViewModel _tvShowCollectionVM;
        /// <summary>
        /// Zero-based page indexes for the movie and TV show lists; a First load or a Refresh
        /// resets them to 0.
        /// </summary>
        private int _currentPageMovie;
        private int _currentPageTVShow;
        /// <summary>
        /// Countdown of friend stream requests still outstanding; LoadStream and Refresh set it to
        /// the friend count, and SignalCollection decrements it once per successful stream
        /// callback.
        /// </summary>
        private int _friendsCount;

        /// <summary>
        /// Pivot item currently selected; Previous and Next only page the list whose pivot matches
        /// this value, so the other list keeps its page.
        /// </summary>
        private PivotName _currentPivot = PivotName.MoviePivotItem;

        #endregion

        #region Properties

        /// <summary>
        /// Fixed header strings for the pivot pages and settings form, exposed as properties so the
        /// view can bind to them.
        /// </summary>
        public string MenuPageName
        {
            get
            {
                return "menu";
            }
        }

        public string MoviePageName
        {
            get
            {
                return "movies";
            }
        }

        public string TVPageName
        {
            get
            {
                return "tv shows";
            }
        }

        public string StreamPageName
        {
            get
            {
                return "stream";
            }
        }

        public string SettingsPageName
        {
            get
            {
                return "settings";
            }
        }

        public string ButtonText
        {
            get
            {
                return "Save";
            }
        }

        public string UserNameText
        {
            get
            {
                return "User name";
            }
        }

        /// <summary>
        /// Returns the PasswordPropertyName constant, so the label text and the property name are
        /// the same string, "Password".
        /// </summary>
        public string PasswordText
        {
            get
            {
                return PasswordPropertyName;
            }
        }

        public RelayCommand ViewLoadedCommand { get; private set; }

        public RelayCommand RefreshCommand { get; private set; }

        public RelayCommand PreviousCommand { get; private set; }

        public RelayCommand NextCommand { get; private set; }

        public RelayCommand UserProfileCommand { get; private set; }

        public RelayCommand AboutCommand { get; private set; }

        public RelayCommand<int> MovieItemSelectedCommand { get; private set; }

        public RelayCommand<int> TVShowItemSelectedCommand { get; private set; }

        public RelayCommand<SelectionChangedEventArgs> SelectPivotCommand { get; private set; }

        /// <summary>
        /// The <see cref="SelectedMenu" /> property's name.
        /// </summary>
        public const string SelectedMenuPropertyName = "SelectedMenu";

        /// <summary>
        /// Menu entry last selected in the menu pivot; its setter navigates as a side effect.
        /// </summary>
        private MenuElement _selectedMenu;

        /// <summary>
        /// Sets and gets the SelectedMenu property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public MenuElement SelectedMenu
        {
            get
            {
                return _selectedMenu;
            }

            set
            {
                // Reselecting the element that is already selected returns early, so it raises no
                // change notification and does not navigate again.
                if (_selectedMenu == value)
                {
                    return;
                }

                _selectedMenu = value;
                RaisePropertyChanged(SelectedMenuPropertyName);

                // Only the names "settings" and "about" navigate; any other menu name, or a null
                // selection, just updates the property.
                if (_selectedMenu != null)
                {
                    switch (_selectedMenu.Name)
                    {
                        case "settings":
                            {
                                this.NavigationService.Navigate(ViewModelLocator.SettingsPageUri);
                                break;
                            }
                        case "about":
                            {
                                this.NavigationService.Navigate(new Uri("/YourLastAboutDialog;component/AboutPage.xaml", UriKind.Relative));
                                break;
                            }
                    }
                }
            }
        }

        /// <summary>
        /// The <see cref="MenuCollection" /> property's name.
        /// </summary>
        public const string MenuCollectionPropertyName = "MenuCollection";

        /// <summary>
        /// Filled by the constructor with the "settings" and "about" entries, whose Name values
        /// match the cases handled in the SelectedMenu setter.
        /// </summary>
        private List<MenuElement> _menuCollection = new List<MenuElement>();

        /// <summary>
        /// Sets and gets the MenuCollection property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public List<MenuElement> MenuCollection
        {
            get
            {
                return _menuCollection;
            }

            set
            {
                if (_menuCollection == value)
                {
                    return;
                }

                _menuCollection = value;
                RaisePropertyChanged(MenuCollectionPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="MovieCollection" /> property's name.
        /// </summary>
        public const string MovieCollectionPropertyName = "MovieCollection";

        /// <summary>
        /// Holds only the current page (at most _pageSize items) of the full movie list, not the
        /// whole collection; each paging step assigns a new list.
        /// </summary>
        private List<Movie> _movieCollection;

        /// <summary>
        /// Sets and gets the MovieCollection property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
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

        /// <summary>
        /// The <see cref="TVShowCollection" /> property's name.
        /// </summary>
        public const string TVShowCollectionPropertyName = "TVShowCollection";

        /// <summary>
        /// Like MovieCollection, this holds only the current page of TV shows, sliced from
        /// _tvShowCollectionVM.
        /// </summary>
        private List<TVShow> _tvShowCollection;

        /// <summary>
        /// Sets and gets the TVShowCollection property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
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

        /// <summary>
        /// The <see cref="StreamCollection" /> property's name.
        /// </summary>
        public const string StreamCollectionPropertyName = "StreamCollection";

        /// <summary>
        /// The one collection instance bound to the view; LoadStream, Refresh and this setter
        /// change its contents instead of replacing it.
        /// </summary>
        private BatchObservableCollection<StreamItem> _streamCollection = new BatchObservableCollection<StreamItem>();

        /// <summary>
        /// Sets and gets the StreamCollection property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public ObservableCollection<StreamItem> StreamCollection
        {
            get
            {
                return _streamCollection;
            }

            set
            {
                // The setter keeps the existing instance: it clears it and copies the items of
                // value into it, then raises the change. value is enumerated, so it must not be
                // null when it is a different instance.
                if (_streamCollection != null)
                {
                    _streamCollection.Clear();
                    if (_streamCollection != value)
                    {
                        foreach (StreamItem si in value)
                        {
                            _streamCollection.Add(si);
                        }
                    }
                }

                RaisePropertyChanged(StreamCollectionPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="SelectedStreamItem" /> property's name.
        /// </summary>
        public const string SelectedStreamItemPropertyName = "SelectedStreamItem";

        private StreamItem _selectedStreamItem;

        /// <summary>
        /// Sets and gets the SelectedStreamItem property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public StreamItem SelectedStreamItem
        {
            get
            {
                return _selectedStreamItem;
            }

            set
            {
                // Every non-null assignment tells other view models which friend the item belongs
                // to and then opens the collection page; assigning null only updates the property.
                SetPropertyAndNotify(ref _selectedStreamItem, value, SelectedStreamItemPropertyName);
                if (_selectedStreamItem != null)
                {
                    this.MessengerInstance.Send<SelectedFriendChangedMessage>(new SelectedFriendChangedMessage(_selectedStreamItem.Friend.UserName));
                    NavigationService.Navigate(ViewModelLocator.CollectionPageUri);
                }
            }
        }

        /// <summary>
        /// The <see cref="ProgressIndicatorVisible" /> property's name.
        /// </summary>
        public const string ProgressIndicatorVisiblePropertyName = "ProgressIndicatorVisible";

        /// <summary>
        /// Shown by Load and Refresh and hidden only by MainViewModel_PropertyChanged once all
        /// three loaded flags are true.
        /// </summary>
        private bool _progressIndicatorVisible;

        /// <summary>
        /// Sets and gets the ProgressIndicatorVisible property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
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

        /// <summary>
        /// The <see cref="CollectionVisible" /> property's name.
        /// </summary>
        public const string CollectionVisiblePropertyName = "CollectionVisible";

        /// <summary>
        /// Starts collapsed so the collection lists stay hidden until the first movie or TV show
        /// load sets it to Visible.
        /// </summary>
        private Visibility _collectionVisible = Visibility.Collapsed;

        /// <summary>
        /// Sets and gets the CollectionVisible property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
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

        /// <summary>
        /// The <see cref="AppBarVisible" /> property's name.
        /// </summary>
        public const string AppBarVisiblePropertyName = "AppBarVisible";

        private bool _appBarVisible;

        /// <summary>
        /// Sets and gets the AppBarVisible property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool AppBarVisible
        {
            get
            {
                return _appBarVisible;
            }

            set
            {
                // Compares the old and new values with object.Equals, so setting the same bool
                // again returns early and raises no notification.
                if (object.Equals(_appBarVisible, value))
                {
                    return;
                }

                _appBarVisible = value;
                RaisePropertyChanged(AppBarVisiblePropertyName);
            }
        }

        /// <summary>
        /// The <see cref="PagingAppBarVisible" /> property's name.
        /// </summary>
        public const string PagingAppBarVisiblePropertyName = "PagingAppBarVisible";

        private bool _pagingAppBarVisible;

        /// <summary>
        /// Sets and gets the PagingAppBarVisible property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool PagingAppBarVisible
        {
            get
            {
                return _pagingAppBarVisible;
            }

            set
            {
                SetPropertyAndNotify(ref _pagingAppBarVisible, value, PagingAppBarVisiblePropertyName);
            }
        }
		
        /// <summary>
        /// The <see cref="SelectedFriend" /> property's name.
        /// </summary>
        public const string SelectedFriendPropertyName = "SelectedFriend";

        /// <summary>
        /// Empty means "no friend chosen"; the getter then falls back to the API user name.
        /// </summary>
        private string _selectedFriend = string.Empty;

        /// <summary>
        /// Sets and gets the SelectedFriend property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string SelectedFriend
        {
            get
            {
                // Returns the chosen friend when set, otherwise the user name held by the shared
                // FollwItApi instance. That value keys the movie and TV show requests in
                // LoadMovies, LoadSeries and Refresh.
                if (!string.IsNullOrEmpty(_selectedFriend))
                {
                    return _selectedFriend;
                }

                return FollwItApi.GetInstance().UserName;
            }

            set
            {
                // ApplicationTitle is computed from SelectedFriend and has no setter, so its
                // change is raised here by hand to refresh the title binding.
                SetPropertyAndNotify(ref _selectedFriend, value, SelectedFriendPropertyName);
                RaisePropertyChanged(ApplicationTitlePropertyName);
            }
        }

        /// <summary>
        /// The <see cref="ApplicationTitle" /> property's name.
        /// </summary>
        public const string ApplicationTitlePropertyName = "ApplicationTitle";

        private string _applicationTitle = string.Empty;

        /// <summary>
        /// Gets the ApplicationTitle property.
        /// </summary>
        public string ApplicationTitle
        {
            get
            {
                // Built as the app's "Title" attribute in upper case, a space, then the selected
                // friend in upper case; for example, title "App" and friend "x" give "APP X". An
                // empty friend still leaves the trailing space.
                string friend = (string.IsNullOrEmpty(this.SelectedFriend)) ? string.Empty : this.SelectedFriend.ToUpper();

                return PhoneHelper.GetAppAttribute("Title").ToUpper() + " " + friend;
            }
        }

        /// <summary>
        /// The <see cref="UserName" /> property's name.
        /// </summary>
        public const string UserNamePropertyName = "UserName";

        private string _userName = string.Empty;

        /// <summary>
        /// Sets and gets the UserName property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string UserName
        {
            get
            {
                return _userName;
            }

            set
            {
                SetPropertyAndNotify(ref _userName, value, UserNamePropertyName);
                // Setting the user name also makes it the selected friend, so after the
                // constructor, activation or a ProfileSavedMessage the collections are loaded for
                // the user's own account.
                this.SelectedFriend = _userName;
            }
        }

        /// <summary>
        /// The <see cref="Password" /> property's name.
        /// </summary>
        public const string PasswordPropertyName = "Password";

        private string _password = string.Empty;

        /// <summary>
        /// Sets and gets the Password property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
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

        /// <summary>
        /// The <see cref="ViewLoadedCommandEnabled" /> property's name.
        /// </summary>
        public const string ViewLoadedCommandEnabledPropertyName = "ViewLoadedCommandEnabled";

        /// <summary>
        /// Starts true; ViewLoadedCommand sets it false after its first run.
        /// </summary>
        private bool _viewLoadedCommandEnabled = true;

        /// <summary>
        /// Sets and gets the ViewLoadedCommandEnabled property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool ViewLoadedCommandEnabled
        {
            get
            {
                return _viewLoadedCommandEnabled;
            }

            set
            {
                SetPropertyAndNotify(ref _viewLoadedCommandEnabled, value, ViewLoadedCommandEnabledPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="IsStreamLoaded" /> property's name.
        /// </summary>
        public const string IsStreamLoadedPropertyName = "IsStreamLoaded";

        /// <summary>
        /// The three flags below are set false when a request starts and true when its callback,
        /// success or error, finishes. Each change passes through MainViewModel_PropertyChanged.
        /// </summary>
        private bool _isStreamLoaded;

        /// <summary>
        /// Sets and gets the IsStreamLoaded property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool IsStreamLoaded
        {
            get
            {
                return _isStreamLoaded;
            }

            set
            {
                SetPropertyAndNotify(ref _isStreamLoaded, value, IsStreamLoadedPropertyName);
            }
        }

        /// <summary>
        /// The <see cref="IsMovieCollectionLoaded" /> property's name.
        /// </summary>
        public const string IsMovieCollectionLoadedPropertyName = "IsMovieCollectionLoaded";

        private bool _isMovieCollectionLoaded;

        /// <summary>
        /// Sets and gets the IsMovieCollectionLoaded property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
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

        /// <summary>
        /// The <see cref="IsTVShowCollectionLoaded" /> property's name.
        /// </summary>
        public const string IsTVShowCollectionLoadedPropertyName = "IsTVShowCollectionLoaded";

        private bool _isTVShowCollectionLoaded;

        /// <summary>
        /// Sets and gets the IsTVShowCollectionLoaded property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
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

        #region CTORs

        /// <summary>
        /// Initializes a new instance of the MainViewModel class.
        /// </summary>
        public MainViewModel(INavigationService navigationService, IStorageService storageService, IStoreSettings settingsService, IMessenger messenger)
            : base(navigationService, storageService, settingsService, messenger)
        {
            // Load(false, ...) pages through the existing collections without collapsing them.
            // Refresh forces all three requests to reload.
            this.RefreshCommand = new RelayCommand(() =>
                {
                    this.Refresh();
                });

            this.PreviousCommand = new RelayCommand(() =>
                {
                    this.Load(false, PageMode.Previous);
                });

            this.NextCommand = new RelayCommand(() =>
                {
                    this.Load(false, PageMode.Next);
                });

            this.UserProfileCommand = new RelayCommand(() =>
            {
                navigationService.Navigate(ViewModelLocator.UserProfilePageUri);
            });

            this.MovieItemSelectedCommand = new RelayCommand<Int32>((movieID) =>
                {
                    this.ItemSelected(movieID, SelectedItem.Movie);
                });

            this.TVShowItemSelectedCommand = new RelayCommand<Int32>((tvShowID) =>
                {
                    this.ItemSelected(tvShowID, SelectedItem.TVShow);
                });

            this.ViewLoadedCommand = new RelayCommand(() =>
            {
                    // The app bar is shown only when both credentials are already in the API
                    // instance; then the enabled flag is cleared.
                    if (!string.IsNullOrEmpty(FollwItApi.GetInstance().UserName) && !string.IsNullOrEmpty(FollwItApi.GetInstance().Password))
                    {
                        this.AppBarVisible = true;
                    }

                    this.ViewLoadedCommandEnabled = false;
            });

            this.SelectPivotCommand = new RelayCommand<SelectionChangedEventArgs>((args) =>
            {
                // The first added item's Name must parse into PivotName, so the view's pivot item
                // names have to match the enum names. A name that does not match makes the parse
                // fail.
                _currentPivot = Framework.Enum<PivotName>.Parse(((PivotItem)args.AddedItems[0]).Name, true);

                switch (_currentPivot)
                {
                    case PivotName.MoviePivotItem:
                        {
                            this.AppBarVisible = true;
                            this.PagingAppBarVisible = true;
                            break;
                        }

                    case PivotName.TVShowPivotItem:
                        {
                            this.AppBarVisible = true;
                            this.PagingAppBarVisible = true;
                            break;
                        }

                    case PivotName.StreamPivotItem:
                        {
                            this.AppBarVisible = true;
                            this.PagingAppBarVisible = false;
                            break;
                        }

                    // The menu pivot hides the whole app bar and leaves PagingAppBarVisible
                    // unchanged. SettingsPivotItem has no case, so selecting it changes no flag.
                    case PivotName.MenuPivotItem:
                        {
                            this.AppBarVisible = false;
                            break;
                        }
                }
            });

            this.AboutCommand = new RelayCommand(() =>
            {
                this.NavigationService.Navigate(new Uri("/YourLastAboutDialog;component/AboutPage.xaml", UriKind.Relative));
            });

            // When another part of the app sends the "AuthenticateComplete" notification, a full
            // load runs that collapses the lists until the new data arrives. Other notification
            // strings are ignored.
            this.MessengerInstance.Register<NotificationMessage>(this, (action) =>
                {
                    switch (action.Notification)
                    {
                        case "AuthenticateComplete":
                            {
                                Load(true);
                                break;
                            }
                    }
                });

            // A saved profile updates UserName, which through its setter also resets
            // SelectedFriend to that user.
            this.MessengerInstance.Register<ProfileSavedMessage>(this, (profile) =>
                {
                    this.UserName = profile.UserName;
                });

            MenuCollection.Add(new MenuElement()
                {
                    Name = "settings"
                });

            MenuCollection.Add(new MenuElement()
                {
                    Name = "about"
                });

            // Subscribed before the credentials are read and Load runs, so every loaded-flag
            // change from the first load reaches the handler that hides the progress indicator.
            this.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(MainViewModel_PropertyChanged);

            string userName;
            string password;

            // Saved credentials are copied both into the shared FollwItApi instance, which the
            // loaders check and use, and into the bound properties.
            if (this.SettingsService.TryToRead<string>("Follwit.UserName", out userName))
            {
                FollwItApi.GetInstance().UserName = userName;
                this.UserName = userName;
            }

            if (this.SettingsService.TryToRead<string>("Follwit.Password", out password))
            {
                FollwItApi.GetInstance().Password = password;
                this.Password = password;
            }

            // The same both-present check as Load's guard; skipping Load here when either is
            // missing avoids Load's "No user information found" message box on startup.
            if (!string.IsNullOrEmpty(FollwItApi.GetInstance().UserName) && !string.IsNullOrEmpty(FollwItApi.GetInstance().Password))
            {
                Load(true);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Hides the progress indicator once movies, TV shows and stream all report loaded, no
        /// matter which finishes last. It never shows the indicator; Load and Refresh do that.
        /// </summary>
        private void MainViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == IsMovieCollectionLoadedPropertyName
                || e.PropertyName == IsTVShowCollectionLoadedPropertyName
                || e.PropertyName == IsStreamLoadedPropertyName)
            {
                if (IsMovieCollectionLoaded && IsTVShowCollectionLoaded && IsStreamLoaded)
                {
                    this.ProgressIndicatorVisible = false;
                }
            }
        }

        /// <summary>
        /// Starts the stream, movie and TV show requests one after another without waiting;
        /// completion is tracked only through the loaded flags. pageMode defaults to First, which
        /// resets both page indexes; triggerCollectionVisibility collapses the lists until a
        /// callback makes them visible again.
        /// </summary>
        private void Load(bool triggerCollectionVisibility, PageMode pageMode = PageMode.First)
        {
            // Without both credentials, a message box asks for them and nothing is loaded or shown
            // as in progress.
            if (string.IsNullOrEmpty(FollwItApi.GetInstance().UserName) || string.IsNullOrEmpty(FollwItApi.GetInstance().Password))
            {
                MessageBox.Show("No user information found!" + Environment.NewLine + "Please provide it on the Settings page...", "Info required", MessageBoxButton.OK);
                return;
            }
            
            this.ProgressIndicatorVisible = true;

            // The stream is rebuilt on every Load, including Previous and Next paging, not only on
            // a first load.
            this.LoadStream();

            if (triggerCollectionVisibility)
            {
                this.CollectionVisible = Visibility.Collapsed;
            }

            this.LoadMovies(triggerCollectionVisibility, pageMode);

            this.LoadSeries(triggerCollectionVisibility, pageMode);
        }

        /// <summary>
        /// Requests the TV show collection for SelectedFriend and, in the callback, assigns one
        /// page of it according to pageMode. The loaded flag is cleared first so the progress
        /// indicator stays up until this callback runs.
        /// </summary>
        private void LoadSeries(bool triggerCollectionVisibility, PageMode pageMode)
        {
            this.IsTVShowCollectionLoaded = false;

            DataManager.Current.Load<agfxTVShowCollectionViewModel>(this.SelectedFriend,
                                                      vm =>
                                                      {
                                                          _tvShowCollectionVM = vm;

                                                          // For example, with 20 shows: First shows 0-8 and
                                                          // sets page 0; Next goes to page 1 (9-17), then page
                                                          // 2 (18-19); another Next computes 27 >= 20 and
                                                          // steps back to 2, leaving the list as is.
                                                          switch (pageMode)
                                                          {
                                                              case PageMode.First:
                                                                  {
                                                                      this.TVShowCollection = _tvShowCollectionVM.TVShows.Select(tvShow => tvShow).Take(_pageSize).ToList();
                                                                      _currentPageTVShow = 0;
                                                                      break;
                                                                  }

                                                              case PageMode.Previous:
                                                                  {
                                                                      // Previous and Next only move the TV show page when
                                                                      // the TV show pivot is selected; otherwise the list
                                                                      // and its page index stay as they are, but the
                                                                      // loaded flag is still set below.
                                                                      if (_currentPivot == PivotName.TVShowPivotItem)
                                                                      {
                                                                          // On page 0, Previous reassigns the first page
                                                                          // rather than going below zero.
                                                                          if (_currentPageTVShow == 0)
                                                                          {
                                                                              this.TVShowCollection = _tvShowCollectionVM.TVShows.Select(tvShow => tvShow).Take(_pageSize).ToList();
                                                                          }
                                                                          else
                                                                          {
                                                                              // Steps back one page, then shows items from
                                                                              // _pageSize times the new index; from page 2 that is
                                                                              // items 9-17.
                                                                              _currentPageTVShow = --_currentPageTVShow;
                                                                              this.TVShowCollection = _tvShowCollectionVM.TVShows.Select(tvShow => tvShow).Skip(_pageSize * _currentPageTVShow).Take(_pageSize).ToList();
                                                                          }
                                                                      }
                                                                      break;
                                                                  }

                                                              case PageMode.Next:
                                                                  {
                                                                      if (_currentPivot == PivotName.TVShowPivotItem)
                                                                      {
                                                                          // Advances the page, then undoes the step if the new
                                                                          // page would start at or past the end of the
                                                                          // collection, so the index never points to an empty
                                                                          // page.
                                                                          _currentPageTVShow = ++_currentPageTVShow;
                                                                          if (_pageSize * _currentPageTVShow >= _tvShowCollectionVM.TVShows.Count)
                                                                          {                                                                            
                                                                              _currentPageTVShow = --_currentPageTVShow;                                                                              
                                                                          }
                                                                          else
                                                                          {
                                                                              this.TVShowCollection = _tvShowCollectionVM.TVShows.Select(tvShow => tvShow).Skip(_pageSize * _currentPageTVShow).Take(_pageSize).ToList();
                                                                          }
                                                                      }
                                                                      break;
                                                                  }
                                                          }

                                                          // Marked loaded after any page mode, including the
                                                          // cases that changed nothing, so the progress
                                                          // indicator can still close.
                                                          this.IsTVShowCollectionLoaded = true;

                                                          // Only loads started with
                                                          // triggerCollectionVisibility reveal the lists here;
                                                          // paging leaves their visibility alone.
                                                          if (triggerCollectionVisibility)
                                                          {
                                                              this.CollectionVisible = Visibility.Visible;
                                                          }
                                                      },
                                                      ex =>
                                                          {
                                                              // The flag is set before rethrowing, so the progress
                                                              // indicator is not held up by a failed request; the
                                                              // failure is then raised as a FollwitException that
                                                              // wraps the original error.
                                                              this.IsTVShowCollectionLoaded = true;
                                                              throw new FollwitException("Error while loading TVShow Collection", ex);
                                                          });
        }

        /// <summary>
        /// Movie counterpart of LoadSeries, with the same First, Previous and Next paging rules
        /// applied to _movieCollectionVM and _currentPageMovie and gated on the movie pivot.
        /// </summary>
        private void LoadMovies(bool triggerCollectionVisibility, PageMode pageMode)
        {
            this.IsMovieCollectionLoaded = false;

            DataManager.Current.Load<agfxMovieCollectionViewModel>(this.SelectedFriend,
                                                               vm =>
                                                                   {
                                                                       _movieCollectionVM = vm;

                                                                       switch (pageMode)
                                                                       {
                                                                           case PageMode.First:
                                                                               {
                                                                                   this.MovieCollection = _movieCollectionVM.Movies.Select(movie => movie).Take(_pageSize).ToList();
                                                                                   _currentPageMovie = 0;
                                                                                   break;
                                                                               }

                                                                           case PageMode.Previous:
                                                                               {
                                                                                   if (_currentPivot == PivotName.MoviePivotItem)
                                                                                   {
                                                                                       if (_currentPageMovie == 0)
                                                                                       {
                                                                                            this.MovieCollection = _movieCollectionVM.Movies.Select(movie => movie).Take(_pageSize).ToList();
                                                                                       }
                                                                                       else
                                                                                       {
                                                                                           _currentPageMovie = --_currentPageMovie;
                                                                                           this.MovieCollection = _movieCollectionVM.Movies.Select(movie => movie).Skip(_pageSize * _currentPageMovie).Take(_pageSize).ToList();
                                                                                       }
                                                                                   }

                                                                                   break;
                                                                               }

                                                                           case PageMode.Next:
                                                                               {
                                                                                   if (_currentPivot == PivotName.MoviePivotItem)
                                                                                   {
                                                                                       _currentPageMovie = ++_currentPageMovie;
                                                                                       // For example, with 9 movies on page 0, Next
                                                                                       // computes 9 >= 9, so the index goes back to 0 and
                                                                                       // the single page stays shown.
                                                                                       if (_pageSize * _currentPageMovie >= _movieCollectionVM.Movies.Count)
                                                                                       {
                                                                                           _currentPageMovie = --_currentPageMovie;
                                                                                       }
                                                                                       else
                                                                                       {
                                                                                           this.MovieCollection = _movieCollectionVM.Movies.Select(movie => movie).Skip(_pageSize * _currentPageMovie).Take(_pageSize).ToList();
                                                                                       }
                                                                                   }

                                                                                   break;
                                                                               }
                                                                       }

                                                                       this.IsMovieCollectionLoaded = true;

                                                                       if (triggerCollectionVisibility)
                                                                       {
                                                                           this.CollectionVisible = Visibility.Visible;
                                                                       }
                                                                   },
                                                               ex =>
                                                                   {
                                                                       this.IsMovieCollectionLoaded = true;
                                                                       throw new FollwitException("Error while loading Movie Collection", ex);
                                                                   });
        }
        
        /// <summary>
        /// Builds the stream in two stages: it loads the user's friends, then requests one stream
        /// view model per friend and adds each non-null stream item as its callback arrives. Order
        /// in the collection follows callback order, not friend order.
        /// </summary>
        private void LoadStream()
        {
            // Cleared up front so the new load does not append to the items from the previous run.
            this._streamCollection.Clear();

            this.IsStreamLoaded = false;

            // Keyed by the user's own name from the API instance, not SelectedFriend, so the
            // stream always shows the user's friends.
            DataManager.Current.Load<agfxFriendsViewModel>(FollwItApi.GetInstance().UserName,
                                                           vm =>
                                                               {
                                                                   var friends = vm.Friends;

                                                                   _friendsCount = friends.Count;

                                                                   // With no friends no stream callbacks will arrive to
                                                                   // finish the countdown, so the stream is marked
                                                                   // loaded here.
                                                                   if (_friendsCount == 0)
                                                                   {
                                                                       this.IsStreamLoaded = true;
                                                                   }

                                                                   foreach (Friend friend in friends)
                                                                   {
                                                                       DataManager.Current.Load<agfxStreamViewModel>(friend,
                                                                                                                     streamvm =>
                                                                                                                         {
                                                                                                                             // Streams whose IsNull is true are skipped but still
                                                                                                                             // counted, so the countdown still reaches zero.
                                                                                                                             if (!streamvm.Stream.IsNull)
                                                                                                                             {
                                                                                                                                 _streamCollection.Add(streamvm.Stream);
                                                                                                                             }

                                                                                                                             this.SignalCollection();
                                                                                                                         },
                                                                                                                     ex =>
                                                                                                                         {
                                                                                                                             this.IsStreamLoaded = true;
                                                                                                                             throw new FollwitException("Error while loading Stream", ex);
                                                                                                                         });
                                                                   }
                                                               },
                                                               ex =>
                                                                   {
                                                                       this.IsStreamLoaded = true;
                                                                       throw new FollwitException("Error while loading Friends", ex);
                                                                   });
        }

        /// <summary>
        /// Called once per successful friend stream callback; when the count reaches zero the
        /// stream is marked loaded and a collection change is raised. For example, with 3 friends
        /// the third callback takes the count from 1 to 0.
        /// </summary>
        private void SignalCollection()
        {
            _friendsCount--;

            if (_friendsCount == 0)
            {
                this.IsStreamLoaded = true;
                RaisePropertyChanged(StreamCollectionPropertyName);
            }
        }

        /// <summary>
        /// Like Load but calls DataManager.Refresh for friends, streams, movies and TV shows,
        /// always shows the first page and resets both page indexes. It makes the lists visible
        /// unconditionally when the movie or TV show callback runs.
        /// </summary>
        private void Refresh()
        {
            if (string.IsNullOrEmpty(FollwItApi.GetInstance().UserName) || string.IsNullOrEmpty(FollwItApi.GetInstance().Password))
            {
                MessageBox.Show("No user information found!" + Environment.NewLine + "Please provide it on the Settings page...", "Info required", MessageBoxButton.OK);
                return;
            }
            
            this.ProgressIndicatorVisible = true;

            // All three loaded flags are cleared before any request starts, so an early callback
            // cannot find the other flags still true from an earlier load and hide the progress
            // indicator too soon.
            this.IsMovieCollectionLoaded = false;
            this.IsTVShowCollectionLoaded = false;
            this._streamCollection.Clear();
            this.IsStreamLoaded = false;

            // Same two-stage friends-then-streams flow and countdown as LoadStream, using Refresh
            // calls instead of Load.
            DataManager.Current.Refresh<agfxFriendsViewModel>(FollwItApi.GetInstance().UserName,
                                                          vm =>
                                                          {
                                                              var friends = vm.Friends;

                                                              _friendsCount = friends.Count;

                                                              if (_friendsCount == 0)
                                                              {
                                                                  this.IsStreamLoaded = true;
                                                              }

                                                              foreach (Friend friend in friends)
                                                              {
                                                                  DataManager.Current.Refresh<agfxStreamViewModel>(friend,
                                                                                                                streamvm =>
                                                                                                                {
                                                                                                                    if (!streamvm.Stream.IsNull)
                                                                                                                    {
                                                                                                                        _streamCollection.Add(streamvm.Stream);
                                                                                                                    }

                                                                                                                    this.SignalCollection();
                                                                                                                },
                                                                                                                ex =>
                                                                                                                {
                                                                                                                    this.IsStreamLoaded = true;
                                                                                                                    throw new FollwitException("Error while refreshing Stream", ex);
                                                                                                                });
                                                              }
                                                          },
                                                          ex =>
                                                          {
                                                              this.IsStreamLoaded = true;
                                                              throw new FollwitException("Error while refreshing Friends", ex);
                                                          });

            // Movies and TV shows are refreshed for SelectedFriend and reset to the first page,
            // whatever pivot or page was showing before.
            DataManager.Current.Refresh<agfxMovieCollectionViewModel>(this.SelectedFriend,
                                                               vm =>
                                                               {
                                                                   _movieCollectionVM = vm;

                                                                   this.MovieCollection = _movieCollectionVM.Movies.Select(movie => movie).Take(_pageSize).ToList();
                                                                   _currentPageMovie = 0;

                                                                   this.IsMovieCollectionLoaded = true;
                                                                   this.CollectionVisible = Visibility.Visible;
                                                               },
                                                               ex =>
                                                               {
                                                                   this.IsMovieCollectionLoaded = true;
                                                                   throw new FollwitException("Error while refreshing Movie Collection", ex);
                                                               });

            DataManager.Current.Refresh<agfxTVShowCollectionViewModel>(this.SelectedFriend,
                                                                 vm =>
                                                                 {
                                                                     _tvShowCollectionVM = vm;

                                                                     this.TVShowCollection = _tvShowCollectionVM.TVShows.Select(tvShow => tvShow).Take(_pageSize).ToList();
                                                                     _currentPageTVShow = 0;

                                                                     this.IsTVShowCollectionLoaded = true;

                                                                     this.CollectionVisible = Visibility.Visible;
                                                                 },
                                                                 ex =>
                                                                 {
                                                                     this.IsTVShowCollectionLoaded = true;
                                                                     throw new FollwitException("Error while refreshing TVShow Collection", ex);
                                                                 });
        }

        /// <summary>
        /// Opens the summary page for the chosen movie or TV show and then sends the item's ID in a
        /// message; the navigate call comes before the send.
        /// </summary>
        private void ItemSelected(int itemID, SelectedItem type)
        {
            switch (type)
            {
                case SelectedItem.Movie:
                    {
                        this.NavigationService.Navigate(ViewModelLocator.MovieSummaryPageUri);
                        this.MessengerInstance.Send<SelectedMovieChangedMessage>(new SelectedMovieChangedMessage(itemID));
                        break;
                    }

                case SelectedItem.TVShow:
                    {
                        this.NavigationService.Navigate(ViewModelLocator.TVShowSummaryPageUri);
                        this.MessengerInstance.Send<SelectedTVShowChangedMessage>(new SelectedTVShowChangedMessage(itemID));
                        break;
                    }
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Restores the credentials from the given storage under the same keys used for settings;
        /// assigning UserName also resets SelectedFriend to it.
        /// </summary>
        protected override void IsBeingActivated(IStorage storage)
        {
            this.UserName = storage.Read<string>("Follwit.UserName");
            this.Password = storage.Read<string>("Follwit.Password");
        }

        /// <summary>
        /// Writes the current credentials under the keys that IsBeingActivated reads back.
        /// </summary>
        protected override void IsBeingDeactivated(IStorage storage)
        {
            storage.Write<string>("Follwit.UserName", this.UserName);
            storage.Write<string>("Follwit.Password", this.Password);
        }

        #endregion

        /// <summary>
        /// Names must match the Name values of the view's pivot items, because SelectPivotCommand
        /// parses those names into this enum.
        /// </summary>
        private enum PivotName
        {
            MenuPivotItem,
            MoviePivotItem,
            TVShowPivotItem,
            StreamPivotItem,
            SettingsPivotItem
        }

        /// <summary>
        /// Selects how LoadMovies and LoadSeries choose a page: First resets to page 0, while
        /// Previous and Next move one page from the stored index.
        /// </summary>
        private enum PageMode
        {
            First,
            Previous,
            Next
        }

        /// <summary>
        /// Chooses which summary page and message ItemSelected uses.
        /// </summary>
        private enum SelectedItem
        {
            Movie,
            TVShow
        }
    }
}
