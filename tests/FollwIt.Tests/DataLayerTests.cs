/*
 * Checks the AgFx data layer against the local follw.it server that the "Phone" collection fixture
 * starts. Each test first starts its loads through DataManager.Current inside Phone.Run. Phone.Run
 * then drains the dispatcher, so every success or error callback has already run when the asserts
 * read the captured view models or exceptions. The tests also check that an unknown user reaches
 * each collection loader's error callback, and that Security reads stored credentials back without
 * keeping the password as UTF-8 text in its file.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Text;
using AgFx;
using DalvoNo.Mobile.WP7.FollwIt.Framework;
using DalvoNo.Mobile.WP7.FollwIt.Model;
using DalvoNo.Mobile.WP7.FollwIt.ViewModel;
using Xunit;

namespace FollwIt.Tests
{
    /// <summary>
    /// Joining the "Phone" collection supplies the shared FollwItServerFixture, which points
    /// FOLLWIT_API_BASE at the local server and runs these tests one at a time with the other phone
    /// tests.
    /// </summary>
    [Collection("Phone")]
    public class DataLayerTests
    {
        [Fact]
        public void LoadersReadCollectionsFriendsStreamAndSummariesFromFollwIt()
        {
            // Each success callback fills one of these locals; a load that never completes leaves
            // its local null.
            agfxMovieCollectionViewModel movies = null;
            agfxTVShowCollectionViewModel shows = null;
            agfxFriendsViewModel friends = null;
            agfxStreamViewModel stream = null;
            agfxTVShowSummaryViewModel show = null;
            agfxMovieSummaryViewModel movie = null;
            // Rethrows a loader error from the error callback instead of recording it, so a failed
            // load does not pass unnoticed.
            Action<Exception> fail = ex => { throw ex; };

            // All six loads start before the dispatcher runs, and Phone.Run returns only once it
            // is idle.
            Phone.Run(() =>
            {
                DataManager.Current.Load<agfxMovieCollectionViewModel>("alice", vm => movies = vm, fail);
                DataManager.Current.Load<agfxTVShowCollectionViewModel>("alice", vm => shows = vm, fail);
                DataManager.Current.Load<agfxFriendsViewModel>("alice", vm => friends = vm, fail);
                // The stream loader is keyed by a Friend object, not by a user name string.
                DataManager.Current.Load<agfxStreamViewModel>(new Friend() { UserName = "bob" }, vm => stream = vm, fail);
                DataManager.Current.Load<agfxTVShowSummaryViewModel>(3, vm => show = vm, fail);
                DataManager.Current.Load<agfxMovieSummaryViewModel>(3, vm => movie = vm, fail);
            });

            // Loaders return the whole collection: alice has 12 movies and 11 shows, although the
            // main page shows only nine at a time.
            Assert.Equal(12, movies.Movies.Count);
            Assert.Equal(1, movies.Movies[0].MovieID);
            Assert.Equal("The Matrix", movies.Movies[0].Title);
            Assert.Equal(11, shows.TVShows.Count);
            Assert.Equal("Lost", shows.TVShows[0].Series_name);
            Assert.Equal(new[] { "bob", "carol" }, friends.Friends.Select(friend => friend.UserName));
            Assert.Equal("bob", stream.Stream.Friend.UserName);
            Assert.Equal("Jaws", stream.Stream.WatchedMovie.Title);
            Assert.Equal("Fringe", stream.Stream.WatchedTVShow.Series_name);
            Assert.Equal("Firefly", show.TVShowDetail.Series_name);
            Assert.Equal("posters/show-3.jpg", show.TVShowDetail.Cover);
            Assert.Equal("Heat", movie.MovieSummary.Original_title);
            Assert.Equal(170, movie.MovieSummary.Runtime);

            // Assigning each list to itself goes through the setters, and the counts must survive
            // it unchanged.
            movies.Movies = movies.Movies;
            shows.TVShows = shows.TVShows;
            friends.Friends = friends.Friends;
            Assert.Equal(12, movies.Movies.Count);
            Assert.Equal(11, shows.TVShows.Count);
            Assert.Equal(2, friends.Friends.Count);
        }

        [Fact]
        public void AnUnknownUsersCollectionEndsInTheLoadersErrorPath()
        {
            Exception tvShowError = null;
            Exception movieError = null;

            Phone.Run(() =>
            {
                // Assert.Fail in the success callback makes any successful load of "nobody" fail
                // the test.
                DataManager.Current.Load<agfxTVShowCollectionViewModel>("nobody", vm => Assert.Fail("loaded"), ex => tvShowError = ex);
                DataManager.Current.Load<agfxMovieCollectionViewModel>("nobody", vm => Assert.Fail("loaded"), ex => movieError = ex);
            });

            // The two loaders wrap the same server message in different exception types, and both
            // keep the message text.
            Assert.IsType<TVShowLoadException>(tvShowError);
            Assert.Contains("User nobody not found", tvShowError.Message);
            Assert.IsType<FollwitException>(movieError);
            Assert.Contains("User nobody not found", movieError.Message);
        }

        [Fact]
        public void StoredCredentialsReadBackAndAreNotKeptInPlainText()
        {
            Security.StoreHashedCredentials("alice", "secret");

            string userName;
            string password;
            Security.RetrieveHashedCredentials(out userName, out password);

            Assert.Equal("alice", userName);
            Assert.Equal("secret", password);
            // This check proves only that "secret" does not appear as UTF-8 text in
            // FollwItCred2.dat, not how the file encodes it.
            using (IsolatedStorageFileStream stream = IsolatedStorageFile.GetUserStoreForApplication().OpenFile("FollwItCred2.dat", FileMode.Open))
            {
                byte[] stored = new byte[stream.Length];
                stream.ReadExactly(stored);
                Assert.DoesNotContain("secret", Encoding.UTF8.GetString(stored));
            }
        }
    }
}
