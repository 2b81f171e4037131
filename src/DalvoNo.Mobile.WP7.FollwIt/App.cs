using System.Windows;
using DalvoNo.Mobile.WP7.FollwIt.ViewModel;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace DalvoNo.Mobile.WP7.FollwIt
{
    public class App : Application
    {
        /// <summary>
        /// Provides easy access to the root frame of the Phone Application.
        /// </summary>
        public PhoneApplicationFrame RootFrame { get; private set; }

        public App()
        {
            this.UnhandledException += this.Application_UnhandledException;

            this.RootFrame = new PhoneApplicationFrame();
            this.Resources.Add("Locator", new ViewModelLocator());

            PhoneApplicationService phoneApplicationService = new PhoneApplicationService();
            phoneApplicationService.Activated += this.Application_Activated;
            phoneApplicationService.Deactivated += this.Application_Deactivated;
        }

        private ViewModelLocator Locator
        {
            get { return (ViewModelLocator)this.Resources["Locator"]; }
        }

        // Code to execute when the application is activated (brought to foreground)
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            this.Locator.Activate();
        }

        // Code to execute when the application is deactivated (sent to background)
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
            this.Locator.Deactivate();
        }

        // Code to execute on Unhandled Exceptions
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            MessageBox.Show(e.ExceptionObject.Message);
            e.Handled = true;
        }
    }
}
