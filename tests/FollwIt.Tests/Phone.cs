using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using DalvoNo.Mobile.WP7.FollwIt;
using DalvoNo.Mobile.WP7.FollwIt.ViewModel;
using FollwItServer;
using Microsoft.AspNetCore.Builder;
using Microsoft.Phone.Shell;
using WP7Contrib.Services.Settings;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FollwIt.Tests
{
    /// <summary>
    /// The follw.it replacement on 127.0.0.1, started once for the tests and pointed at by FOLLWIT_API_BASE, on a
    /// phone that has nothing stored yet.
    /// </summary>
    public sealed class FollwItServerFixture : IDisposable
    {
        private WebApplication _server;

        public FollwItServerFixture()
        {
            // Port 0 lets the OS pick a free port; Urls gives the real address only after the
            // server has started.
            Start("http://127.0.0.1:0");
            // Tests post to the server directly through ApiBase. The app instead gets
            // FOLLWIT_API_BASE, which has no "/key/" part.
            ApiBase = _server.Urls.First() + "/api/3/key/";
            Environment.SetEnvironmentVariable("FOLLWIT_API_BASE", _server.Urls.First() + "/api/3");
            // Clears isolated storage once, so the first test starts on a phone with no settings
            // or cache.
            IsolatedStorageFile.GetUserStoreForApplication().Remove();
        }

        public string ApiBase { get; private set; }

        /// <summary>
        /// Does what the user does while follw.it can't be reached, as with no network; then starts it again.
        /// </summary>
        public void Offline(Action userAction)
        {
            // Kept so the restart listens on the same address that FOLLWIT_API_BASE already names.
            string url = _server.Urls.First();
            _server.StopAsync().GetAwaiter().GetResult();
            try
            {
                userAction();
            }
            finally
            {
                // Restarted in finally, so the tests that follow find the server even if
                // userAction throws.
                Start(url);
            }
        }

        private void Start(string url)
        {
            _server = FollwItService.Create(url, Path.Combine(AppContext.BaseDirectory, "follwit-data.json"));
            _server.StartAsync().GetAwaiter().GetResult();
        }

        public void Dispose()
        {
            _server.StopAsync().GetAwaiter().GetResult();
        }
    }

    [CollectionDefinition("Phone")]
    public class PhoneCollection : ICollectionFixture<FollwItServerFixture>
    {
    }

    /// <summary>
    /// Plays the phone: launches the app, and runs its UI dispatcher until it is idle.
    /// </summary>
    internal static class Phone
    {
        /// <summary>
        /// Launches the app with these credentials stored by an earlier session (none where they are null),
        /// navigates to the main page and loads it.
        /// </summary>
        public static ViewModelLocator Launch(string userName, string password)
        {
            // Null credentials are stored as empty strings. This overwrites whatever an earlier
            // test left, rather than leaving the key absent.
            SettingsStore settings = new SettingsStore();
            settings.AddOrUpdate("Follwit.UserName", userName ?? string.Empty);
            settings.AddOrUpdate("Follwit.Password", password ?? string.Empty);

            App app = new App();
            PhoneApplicationService.Current.RaiseLaunching();
            app.RootFrame.Navigate(ViewModelLocator.MainPageUri);
            ViewModelLocator locator = (ViewModelLocator)app.Resources["Locator"];
            locator.Main.ViewLoadedCommand.Execute(null);
            // Pumps the dispatcher so the main page's loads have finished before the locator is
            // returned.
            Run(null);
            return locator;
        }

        public static Uri CurrentPage
        {
            get { return ((App)Application.Current).RootFrame.CurrentSource; }
        }

        /// <summary>
        /// Does what the user does, then runs the dispatcher until it is idle; returns what the message boxes showed.
        /// </summary>
        public static string Run(Action userAction)
        {
            // Message boxes show up on the console here, so the console is captured. It is
            // restored in finally even when the action or the dispatcher throws.
            TextWriter console = Console.Out;
            StringWriter shown = new StringWriter();
            Console.SetOut(shown);
            try
            {
                if (userAction != null)
                {
                    userAction();
                }

                Deployment.Current.Dispatcher.RunUntilIdle();
            }
            finally
            {
                Console.SetOut(console);
            }

            return shown.ToString();
        }
    }
}
