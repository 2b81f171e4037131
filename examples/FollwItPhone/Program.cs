// The example plays the phone's part: it makes the App, raises Launching, navigates to the manifest's default page,
// makes the page's view model as its DataContext binding does, runs the UI dispatcher until it is idle, and prints
// what the main page shows. Given a user name and password, it then fills in the settings page and taps Save, as a
// user would, before it prints.
//
//   FOLLWIT_API_BASE=http://127.0.0.1:5080/api/3 dotnet run --project examples/FollwItPhone -- alice secret
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using DalvoNo.Mobile.WP7.FollwIt;
using DalvoNo.Mobile.WP7.FollwIt.Model;
using DalvoNo.Mobile.WP7.FollwIt.ViewModel;
using Microsoft.Phone.Shell;

namespace FollwItPhone
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            App app = new App();
            PhoneApplicationService.Current.RaiseLaunching();

            XElement defaultTask = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "WMAppManifest.xml")).Descendants("DefaultTask").Single();
            app.RootFrame.Navigate(new Uri("/" + (string)defaultTask.Attribute("NavigationPage"), UriKind.Relative));
            ViewModelLocator locator = (ViewModelLocator)app.Resources["Locator"];
            MainViewModel main = locator.Main;
            main.ViewLoadedCommand.Execute(null);
            Deployment.Current.Dispatcher.RunUntilIdle();

            if (args.Length == 2)
            {
                main.SelectedMenu = main.MenuCollection.Single(menu => menu.Name == "settings");
                SettingsViewModel settings = locator.Settings;
                settings.UserName = args[0];
                settings.Password = args[1];
                settings.SaveCommand.Execute(null);
                Deployment.Current.Dispatcher.RunUntilIdle();
            }

            Console.WriteLine(main.ApplicationTitle);
            Console.WriteLine(main.MoviePageName);
            foreach (Movie movie in main.MovieCollection ?? Enumerable.Empty<Movie>().ToList())
            {
                Console.WriteLine("  {0} ({1})", movie.Title, movie.Year);
            }

            Console.WriteLine(main.TVPageName);
            foreach (TVShow show in main.TVShowCollection ?? Enumerable.Empty<TVShow>().ToList())
            {
                Console.WriteLine("  {0}", show.Series_name);
            }

            Console.WriteLine(main.StreamPageName);
            foreach (StreamItem item in main.StreamCollection)
            {
                Console.WriteLine("  {0}: {1} / {2}", item.Friend.UserName,
                    item.WatchedMovie != null ? item.WatchedMovie.Title : "-",
                    item.WatchedTVShow != null ? item.WatchedTVShow.Series_name : "-");
            }
        }
    }
}
