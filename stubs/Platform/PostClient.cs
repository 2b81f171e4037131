// Stand-in for WindowsPhonePostClient: an HTTP POST of a JSON body whose answer comes back on the UI dispatcher.
using System;
using System.Net.Http;
using System.Text;
using System.Windows;

namespace WindowsPhonePostClient
{
    public class DownloadStringCompletedEventArgs : EventArgs
    {
        public DownloadStringCompletedEventArgs(string result, Exception error)
        {
            Result = result;
            Error = error;
        }

        public string Result { get; private set; }

        public Exception Error { get; private set; }
    }

    /// <summary>
    /// Posts its JSON body to a Uri and raises DownloadStringCompleted with the answer on the UI dispatcher.
    /// </summary>
    public class PostClient
    {
        private static readonly HttpClient s_client = new HttpClient();
        private readonly string _body;

        public PostClient(string body)
        {
            _body = body;
        }

        public event EventHandler<DownloadStringCompletedEventArgs> DownloadStringCompleted;

        public void DownloadStringAsync(Uri address)
        {
            Deployment.Current.Dispatcher.BeginBackgroundWork(() =>
            {
                DownloadStringCompletedEventArgs args;
                try
                {
                    HttpResponseMessage response = s_client.PostAsync(address, new StringContent(_body, Encoding.UTF8, "application/json")).GetAwaiter().GetResult();
                    response.EnsureSuccessStatusCode();
                    args = new DownloadStringCompletedEventArgs(response.Content.ReadAsStringAsync().GetAwaiter().GetResult(), null);
                }
                catch (Exception ex)
                {
                    args = new DownloadStringCompletedEventArgs(null, ex);
                }

                return () =>
                {
                    if (DownloadStringCompleted != null)
                    {
                        DownloadStringCompleted(this, args);
                    }
                };
            });
        }
    }
}
