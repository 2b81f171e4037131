/*
 * Tests the summary and profile pages. Choosing a show or movie navigates to its summary page,
 * which loads while Phone.Run drains the dispatcher. The own and seen toggles post to follw.it,
 * and the tests confirm the change by refreshing the main page or loading the profile. Each toggle
 * is then flipped back so that dave's data ends as it began. The tests also check that a server
 * error is shown in a message box, and that the profile follows a user switched on the settings
 * page.
 */
using System.Linq;
using DalvoNo.Mobile.WP7.FollwIt.ViewModel;
using Xunit;

namespace FollwIt.Tests
{
    [Collection("Phone")]
    public class SummaryTests
    {
        [Fact]
        public void ChoosingATVShowShowsItsNameOverviewAndPoster()
        {
            ViewModelLocator locator = Phone.Launch("alice", "secret");

            // The command takes a show ID, here the third item's, and navigates at once.
            locator.Main.TVShowItemSelectedCommand.Execute(locator.Main.TVShowCollection[2].TVShowID);
            Assert.Equal(ViewModelLocator.TVShowSummaryPageUri, Phone.CurrentPage);
            // The summary view model is read after navigation, and its data arrives when the
            // dispatcher runs.
            TVShowSummaryViewModel summary = locator.TVShowSummary;
            Phone.Run(null);

            Assert.Equal("Firefly", summary.TVShowDetail.Series_name);
            Assert.Equal("The crew of a small transport ship on the edge of space.", summary.TVShowDetail.Overview);
            Assert.Equal("posters/show-3.jpg", summary.TVShowDetail.Cover);
            Assert.False(summary.ProgressIndicatorVisible);
        }

        [Fact]
        public void ChoosingAMovieShowsOwnedAndSeenAndTheTogglesChangeThemOnFollwIt()
        {
            // dave owns exactly one movie, Cars, which he has not marked as seen.
            ViewModelLocator locator = Phone.Launch("dave", "davepass");
            MainViewModel main = locator.Main;

            main.MovieItemSelectedCommand.Execute(main.MovieCollection[0].MovieID);
            Assert.Equal(ViewModelLocator.MovieSummaryPageUri, Phone.CurrentPage);
            MovieSummaryViewModel movie = locator.MovieSummary;
            Phone.Run(null);
            Assert.Equal("Cars", movie.MovieSummary.Original_title);
            Assert.Equal("covers/movie-13.jpg", movie.MovieSummary.Cover);
            Assert.True(movie.IsOwned);
            Assert.False(movie.IsSeen);

            // Turning ownership off removes Cars from dave's collection on the server, so the
            // refreshed main page is empty.
            Phone.Run(() => movie.ToggleOwnCommand.Execute(null));
            Assert.False(movie.IsOwned);
            Phone.Run(() => main.RefreshCommand.Execute(null));
            Assert.Empty(main.MovieCollection);

            // Toggling again adds Cars back to his collection.
            Phone.Run(() => movie.ToggleOwnCommand.Execute(null));
            Assert.True(movie.IsOwned);
            Phone.Run(() => main.RefreshCommand.Execute(null));
            Assert.Equal(new[] { "Cars" }, main.MovieCollection.Select(item => item.Title));

            // Marking Cars as seen makes it dave's last watched movie on his profile.
            Phone.Run(() => movie.ToggleSeenCommand.Execute(null));
            Assert.True(movie.IsSeen);
            UserProfileViewModel profile = locator.UserProfile;
            Phone.Run(() => profile.ViewLoadedCommand.Execute(null));
            Assert.Equal("Cars", profile.LastWatched.WatchedMovie.Title);

            // Unmarking it restores the seen state, and the progress indicator is cleared after
            // the action.
            Phone.Run(() => movie.ToggleSeenCommand.Execute(null));
            Assert.False(movie.IsSeen);
            Assert.False(movie.ProgressIndicatorVisible);
        }

        [Fact]
        public void AnErrorAnswerToAMovieActionShowsFollwItsMessage()
        {
            // With a wrong password, the summary load itself fails and shows the server's message.
            ViewModelLocator locator = Phone.Launch("dave", "wrong");
            // Passes a movie ID directly, without picking it from the loaded collection.
            locator.Main.MovieItemSelectedCommand.Execute(13);
            MovieSummaryViewModel movie = locator.MovieSummary;

            string shown = Phone.Run(null);
            Assert.Contains("Invalid username or password", shown);
            // The failed load leaves IsOwned false.
            Assert.False(movie.IsOwned);

            // The toggle fails with the same server message, and it still clears the progress
            // indicator.
            shown = Phone.Run(() => movie.ToggleOwnCommand.Execute(null));
            Assert.Contains("Invalid username or password", shown);
            Assert.False(movie.ProgressIndicatorVisible);
        }

        [Fact]
        public void TheProfileButtonShowsTheUsersFriendsAndWhatTheyWatchedLast()
        {
            ViewModelLocator locator = Phone.Launch("alice", "secret");
            MainViewModel main = locator.Main;

            main.UserProfileCommand.Execute(null);
            Assert.Equal(ViewModelLocator.UserProfilePageUri, Phone.CurrentPage);
            UserProfileViewModel profile = locator.UserProfile;
            // The profile loads only when its view reports that it has loaded.
            Phone.Run(() => profile.ViewLoadedCommand.Execute(null));

            Assert.Equal("alice", profile.UserName);
            Assert.Equal(new[] { "bob", "carol" }, profile.Friends.Select(friend => friend.UserName));
            Assert.Equal("Heat", profile.LastWatched.WatchedMovie.Title);
            Assert.Equal("The Wire", profile.LastWatched.WatchedTVShow.Series_name);

            // Signs in as bob through settings before the profile is opened again.
            main.SelectedMenu = main.MenuCollection.Single(menu => menu.Name == "settings");
            locator.Settings.UserName = "bob";
            locator.Settings.Password = "bobpass";
            Phone.Run(() => locator.Settings.SaveCommand.Execute(null));
            main.UserProfileCommand.Execute(null);
            Phone.Run(() => locator.UserProfile.ViewLoadedCommand.Execute(null));

            // The earlier profile reference now shows bob, so the locator handed out the same view
            // model.
            Assert.Equal("bob", profile.UserName);
            Assert.Equal(new[] { "alice", "carol" }, profile.Friends.Select(friend => friend.UserName));
            Assert.Equal("Jaws", profile.LastWatched.WatchedMovie.Title);
            Assert.Equal("Fringe", profile.LastWatched.WatchedTVShow.Series_name);
        }
    }
}
