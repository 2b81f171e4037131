/*
 * Drives the app end to end. Phone.Launch stores credentials and loads the main page, and the
 * tests then execute commands or set selections on the view models. Phone.Run drains the
 * dispatcher and returns the message-box text before the asserts. The tests cover the first load,
 * signing in from settings, paging by nine, refreshing past the cache, opening a friend's
 * collection, menu navigation, tombstoning and recovery from a failed load. The injected server
 * fixture lets a test change follw.it data directly or take the server offline, and a test that
 * changes shared data changes it back.
 */
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using DalvoNo.Mobile.WP7.FollwIt.Model;
using DalvoNo.Mobile.WP7.FollwIt.ViewModel;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Xunit;

namespace FollwIt.Tests
{
    [Collection("Phone")]
    public class StartTests
    {
        /// <summary>
        /// The shared server, used to post changes behind the app's back and to cut the network.
        /// </summary>
        private readonly FollwItServerFixture _server;

        public StartTests(FollwItServerFixture server)
        {
            _server = server;
        }

        /// <summary>
        /// Builds the args a Pivot raises when it changes: nothing removed, and one PivotItem added
        /// whose Name selects the pivot.
        /// </summary>
        private static SelectionChangedEventArgs Pivot(string name)
        {
            return new SelectionChangedEventArgs(new object[0], new object[] { new PivotItem() { Name = name } });
        }

        [Fact]
        public void LaunchWithStoredCredentialsShowsTheUsersFirstPagesAndTheStream()
        {
            // Launch has already drained the dispatcher, so the first pages are loaded here.
            MainViewModel main = Phone.Launch("alice", "secret").Main;

            Assert.Equal("FOLLW.IT ALICE", main.ApplicationTitle);
            // These are the first nine of alice's 12 movies, in server order.
            Assert.Equal(new[] { "The Matrix", "Alien", "Heat", "Amelie", "Jaws", "Brazil", "Fargo", "Vertigo", "Up" }, main.MovieCollection.Select(movie => movie.Title));
            Assert.Equal(9, main.TVShowCollection.Count);
            Assert.Equal("Lost", main.TVShowCollection[0].Series_name);
            Assert.Equal(Visibility.Visible, main.CollectionVisible);
            Assert.False(main.ProgressIndicatorVisible);

            StreamItem bob = main.StreamCollection.Single(item => item.Friend.UserName == "bob");
            StreamItem carol = main.StreamCollection.Single(item => item.Friend.UserName == "carol");
            Assert.Equal(2, main.StreamCollection.Count);
            Assert.Equal("Jaws", bob.WatchedMovie.Title);
            Assert.Equal("Fringe", bob.WatchedTVShow.Series_name);
            // carol appears in the stream with nothing watched, so both of her entries are null.
            Assert.Null(carol.WatchedMovie);
            Assert.Null(carol.WatchedTVShow);
        }

        [Fact]
        public void SignInOnTheSettingsPageLoadsTheNewUsersMainPageAndAWrongPasswordShowsFollwItsMessage()
        {
            // Starting as carol, whose collection is The Matrix and Alien, lets the test see that
            // a failed sign-in leaves her data in place.
            ViewModelLocator locator = Phone.Launch("carol", "carolpass");
            MainViewModel main = locator.Main;
            main.SelectedMenu = main.MenuCollection.Single(menu => menu.Name == "settings");
            SettingsViewModel settings = locator.Settings;
            Assert.Equal("carolpass", settings.Password);
            settings.UserName = "alice";
            settings.Password = "wrong";

            // Phone.Run returns what the message boxes wrote to the console.
            string shown = Phone.Run(() => settings.SaveCommand.Execute(null));

            Assert.Contains("Invalid username or password", shown);
            // After the rejected password, the main page still shows carol's movies and the app
            // stays on settings.
            Assert.Equal(new[] { "The Matrix", "Alien" }, main.MovieCollection.Select(movie => movie.Title));
            Assert.Equal(ViewModelLocator.SettingsPageUri, Phone.CurrentPage);

            settings.Password = "secret";
            // With the server stopped, the save shows a message prefixed "follw.it: " and does not
            // navigate.
            _server.Offline(() => shown = Phone.Run(() => settings.SaveCommand.Execute(null)));

            Assert.Contains("[MessageBox] follw.it: ", shown);
            Assert.Equal(ViewModelLocator.SettingsPageUri, Phone.CurrentPage);

            // The same credentials succeed once the server is back: the app returns to the main
            // page and reloads it for alice.
            Phone.Run(() => settings.SaveCommand.Execute(null));

            Assert.Equal(ViewModelLocator.MainPageUri, Phone.CurrentPage);
            Assert.Equal("FOLLW.IT ALICE", main.ApplicationTitle);
            Assert.Equal(9, main.MovieCollection.Count);
            Assert.Equal(2, main.StreamCollection.Count);
        }

        [Fact]
        public void RefreshNextAndPreviousWithoutCredentialsAskForThemAndLoadNothing()
        {
            // Null credentials are stored as empty strings, meaning no user.
            MainViewModel main = Phone.Launch(null, null).Main;

            string shown = Phone.Run(() =>
            {
                main.RefreshCommand.Execute(null);
                main.NextCommand.Execute(null);
                main.PreviousCommand.Execute(null);
            });

            // Splitting gives one more piece than there are matches, so 3 means each of the three
            // commands showed the message once.
            Assert.Equal(3, shown.Split("No user information found!").Length - 1);
            // The collections stay null, not empty, because nothing was loaded.
            Assert.Null(main.MovieCollection);
            Assert.Null(main.TVShowCollection);
        }

        [Fact]
        public void NextAndPreviousPageTheChosenPivotByNineAndStopAtTheEnds()
        {
            MainViewModel main = Phone.Launch("alice", "secret").Main;

            // Paging acts only on the chosen pivot, and the movie pivot shows the paging app bar.
            main.SelectPivotCommand.Execute(Pivot("MoviePivotItem"));
            Assert.True(main.PagingAppBarVisible);
            Phone.Run(() => main.NextCommand.Execute(null));
            // Page two of alice's 12 movies holds items 10 to 12, three titles, while the TV list
            // keeps its nine.
            Assert.Equal(new[] { "Moon", "Rocky", "Psycho" }, main.MovieCollection.Select(movie => movie.Title));
            Assert.Equal(9, main.TVShowCollection.Count);
            // There is no third page, so Next on the last page leaves the same three movies.
            Phone.Run(() => main.NextCommand.Execute(null));
            Assert.Equal(3, main.MovieCollection.Count);

            Phone.Run(() => main.PreviousCommand.Execute(null));
            Assert.Equal("The Matrix", main.MovieCollection[0].Title);
            // Previous on the first page stays on the first page.
            Phone.Run(() => main.PreviousCommand.Execute(null));
            Assert.Equal("The Matrix", main.MovieCollection[0].Title);

            main.SelectPivotCommand.Execute(Pivot("TVShowPivotItem"));
            Phone.Run(() => main.NextCommand.Execute(null));
            // alice's 11 shows leave two for page two (11 - 9).
            Assert.Equal(new[] { "Monk", "Scrubs" }, main.TVShowCollection.Select(show => show.Series_name));
            Assert.Equal(9, main.MovieCollection.Count);

            // The stream pivot hides the paging bar, and the menu pivot hides the app bar
            // entirely.
            main.SelectPivotCommand.Execute(Pivot("StreamPivotItem"));
            Assert.False(main.PagingAppBarVisible);
            main.SelectPivotCommand.Execute(Pivot("MenuPivotItem"));
            Assert.False(main.AppBarVisible);
        }

        [Fact]
        public void RefreshReloadsTheMainPageFromFollwItPastTheCache()
        {
            // The first launch as carol caches her two movies before the server data changes.
            Phone.Launch("carol", "carolpass");
            // The JSON body names carol and movie 14; the same body later undoes the change.
            string carol = "{\"username\":\"carol\",\"password\":\"5b144241e0b3a1af66df5037b21d5b4b3037868e\",\"movie_id\":14}";
            using (HttpClient client = new HttpClient())
            {
                // Wait blocks until the server has stored the change, which the app has not been
                // told about.
                client.PostAsync(_server.ApiBase + "movie.collection", new StringContent(carol, Encoding.UTF8, "application/json")).Wait();

                MainViewModel main = Phone.Launch("carol", "carolpass").Main;
                // The relaunch still shows only carol's two movies; the added one is not yet
                // shown.
                Assert.Equal(new[] { "The Matrix", "Alien" }, main.MovieCollection.Select(movie => movie.Title));

                Phone.Run(() => main.RefreshCommand.Execute(null));
                // Refresh goes past the cache, and movie 14 appears as Rushmore.
                Assert.Equal(new[] { "The Matrix", "Alien", "Rushmore" }, main.MovieCollection.Select(movie => movie.Title));

                // Removing the movie again restores carol's two movies for the other tests that
                // share the server.
                client.PostAsync(_server.ApiBase + "movie.uncollection", new StringContent(carol, Encoding.UTF8, "application/json")).Wait();
                Phone.Run(() => main.RefreshCommand.Execute(null));
                Assert.Equal(2, main.MovieCollection.Count);
            }
        }

        [Fact]
        public void ChoosingAStreamItemOpensTheFriendsCollectionPagedAndRefreshable()
        {
            ViewModelLocator locator = Phone.Launch("alice", "secret");
            MainViewModel main = locator.Main;

            // Selecting a stream item navigates at once, and the collection loads when the
            // dispatcher runs.
            main.SelectedStreamItem = main.StreamCollection.Single(item => item.Friend.UserName == "bob");
            Assert.Equal(ViewModelLocator.CollectionPageUri, Phone.CurrentPage);
            CollectionViewModel collection = locator.Collection;
            Phone.Run(null);

            Assert.Equal("FOLLW.IT BOB", collection.ApplicationTitle);
            // bob's list pages as nine plus one movie (Rocky) and nine plus one show (Monk).
            Assert.Equal("Alien", collection.MovieCollection[0].Title);
            Assert.Equal(9, collection.MovieCollection.Count);
            Assert.Equal(9, collection.TVShowCollection.Count);

            Phone.Run(() => collection.NextCommand.Execute(null));
            Assert.Equal(new[] { "Rocky" }, collection.MovieCollection.Select(movie => movie.Title));
            Phone.Run(() => collection.NextCommand.Execute(null));
            // Next on the one-item last page stays there.
            Assert.Equal(new[] { "Rocky" }, collection.MovieCollection.Select(movie => movie.Title));

            collection.SelectPivotCommand.Execute(Pivot("TVShowPivotItem"));
            Phone.Run(() => collection.NextCommand.Execute(null));
            Assert.Equal(new[] { "Monk" }, collection.TVShowCollection.Select(show => show.Series_name));
            Phone.Run(() => collection.PreviousCommand.Execute(null));
            Assert.Equal("Lost", collection.TVShowCollection[0].Series_name);

            collection.SelectPivotCommand.Execute(Pivot("MoviePivotItem"));
            // After refresh the movie pivot shows nine again, not the last page's single item.
            Phone.Run(() => collection.RefreshCommand.Execute(null));
            Assert.Equal(9, collection.MovieCollection.Count);
            Assert.False(collection.ProgressIndicatorVisible);
        }

        [Fact]
        public void MenuItemsAndTheProfileButtonNavigateToTheirPages()
        {
            // Navigation needs no stored credentials.
            MainViewModel main = Phone.Launch(null, null).Main;

            main.SelectedMenu = main.MenuCollection.Single(menu => menu.Name == "settings");
            Assert.Equal(ViewModelLocator.SettingsPageUri, Phone.CurrentPage);
            main.SelectedMenu = main.MenuCollection.Single(menu => menu.Name == "about");
            // The about page lives in another assembly, so it is compared by its URI string.
            Assert.Equal("/YourLastAboutDialog;component/AboutPage.xaml", Phone.CurrentPage.OriginalString);
            main.UserProfileCommand.Execute(null);
            Assert.Equal(ViewModelLocator.UserProfilePageUri, Phone.CurrentPage);
        }

        /// <summary>
        /// Simulates tombstoning: deactivate, build a fresh App whose locator has new view models,
        /// then activate and load the main view, so state must come back from what was saved on
        /// deactivation.
        /// </summary>
        private static ViewModelLocator LeaveAndComeBack()
        {
            Phone.Run(() => PhoneApplicationService.Current.RaiseDeactivated());
            ViewModelLocator locator = (ViewModelLocator)new DalvoNo.Mobile.WP7.FollwIt.App().Resources["Locator"];
            Phone.Run(() => PhoneApplicationService.Current.RaiseActivated());
            Phone.Run(() => locator.Main.ViewLoadedCommand.Execute(null));
            return locator;
        }

        /// <summary>
        /// Reading locator.Collection inside Run lets the friend's collection load before it is
        /// returned.
        /// </summary>
        private static CollectionViewModel OpenCollection(ViewModelLocator locator, string friend)
        {
            locator.Main.SelectedStreamItem = locator.Main.StreamCollection.Single(item => item.Friend.UserName == friend);
            CollectionViewModel collection = null;
            Phone.Run(() => collection = locator.Collection);
            return collection;
        }

        [Fact]
        public void AfterTombstoningTheMainPagesUserAndTheCollectionPagesFriendComeBack()
        {
            Phone.Launch(null, null);
            Phone.Run(() => PhoneApplicationService.Current.RaiseDeactivated());
            ViewModelLocator empty = (ViewModelLocator)new DalvoNo.Mobile.WP7.FollwIt.App().Resources["Locator"];
            // With no user saved, activation must restore an empty user name and show no message
            // box.
            string shown = Phone.Run(() =>
            {
                PhoneApplicationService.Current.RaiseActivated();
                Assert.Equal(string.Empty, empty.Main.UserName);
            });
            Assert.Equal(string.Empty, shown);

            ViewModelLocator locator = Phone.Launch("alice", "secret");
            // Opening bob's collection before leaving puts him in the saved state.
            Assert.Equal("bob", OpenCollection(locator, "bob").SelectedFriend);

            ViewModelLocator activated = LeaveAndComeBack();
            CollectionViewModel collection = null;
            // The collection view model created after activation gets bob back and loads his
            // collection.
            Phone.Run(() => collection = activated.Collection);

            Assert.Equal("alice", activated.Main.UserName);
            Assert.Equal("FOLLW.IT ALICE", activated.Main.ApplicationTitle);
            Assert.Equal("bob", collection.SelectedFriend);
            Assert.Equal("Alien", collection.MovieCollection[0].Title);

            // After another tombstone, choosing carol replaces the restored bob.
            collection = OpenCollection(LeaveAndComeBack(), "carol");
            Assert.Equal("FOLLW.IT CAROL", collection.ApplicationTitle);
            Assert.Equal(new[] { "The Matrix", "Alien" }, collection.MovieCollection.Select(movie => movie.Title));

            // After a fresh launch and a further tombstone, carol's collection still opens with
            // her two movies.
            Phone.Launch("alice", "secret");
            collection = OpenCollection(LeaveAndComeBack(), "carol");
            Assert.Equal("FOLLW.IT CAROL", collection.ApplicationTitle);
            Assert.Equal(new[] { "The Matrix", "Alien" }, collection.MovieCollection.Select(movie => movie.Title));
        }

        [Fact]
        public void AFailedLoadShowsItsErrorAndTheAppGoesOn()
        {
            ViewModelLocator locator = Phone.Launch("alice", "secret");
            // Sets a stream item for a user the server does not know, without going through the
            // stream list.
            locator.Main.SelectedStreamItem = new StreamItem() { Friend = new Friend() { UserName = "nobody" } };

            // Reading locator.Collection starts both collection loads, and both of them fail.
            string shown = Phone.Run(() => Assert.Equal("nobody", locator.Collection.SelectedFriend));

            // Each failed load shows its own message box, and the progress indicator is cleared
            // afterwards.
            Assert.Contains("Error while loading Movie Collection", shown);
            Assert.Contains("Error while loading TVShow Collection", shown);
            Assert.False(locator.Collection.ProgressIndicatorVisible);
            // The main page still refreshes normally after the failure.
            Phone.Run(() => locator.Main.RefreshCommand.Execute(null));
            Assert.Equal(9, locator.Main.MovieCollection.Count);
        }
    }
}
