/*
 * Holds the user's credentials and builds follw.it REST addresses as one shared instance. The
 * constructor restores saved credentials through Framework.Security, and each property setter
 * writes the pair back. GetActionRestURI fills the base template with the API key and an action
 * path for the loaders. AuthenticateAsync posts the user name with a salted hash of the password.
 */
using System;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using WindowsPhonePostClient;

namespace DalvoNo.Mobile.WP7.FollwIt.Model
{
    public class FollwItApi
    {
        private readonly string _apiKey = "YOUR_API_KEY";
        /// <summary>
        /// The base comes from the FOLLWIT_API_BASE environment variable when it is set, otherwise
        /// from the default; {0} takes the API key and {1} takes the action path.
        /// </summary>
        private readonly string _baseRestURI = (Environment.GetEnvironmentVariable("FOLLWIT_API_BASE") ?? "https://follw.it/api/3") + "/{0}/{1}";

        private string _userName = String.Empty;
        private string _password = String.Empty;
        public string UserName
        {
            get { return _userName; }
            set
            {
                _userName = value;
                // The setter saves the new name together with the current password, so both files
                // are rewritten each time.
                Framework.Security.StoreHashedCredentials(value, Password);
            }
        }
        public string Password
        {
            get { return _password; }
            set { 
                _password = value;
                Framework.Security.StoreHashedCredentials(UserName, value);
            }
        }
        private static FollwItApi s_Instance;
        private static object s_InstanceSync = new object();

        protected FollwItApi()
        {
            string userName = String.Empty;
            string passWord = String.Empty;

            Framework.Security.RetrieveHashedCredentials(out userName, out passWord);

            // Saved values are taken only when both are non-empty; otherwise both fields keep
            // their empty defaults.
            if (!String.IsNullOrEmpty(userName) && !String.IsNullOrEmpty(passWord))
            {
                _userName = userName;
                _password = passWord;
            }
        }

        public static FollwItApi GetInstance()
        {
            // Double-checked locking: the outer test skips the lock once the instance exists, and
            // the inner test stops two threads that both saw null from creating two instances.
            if (s_Instance == null)
            {
                lock (s_InstanceSync)
                {
                    if (s_Instance == null)
                    {
                        s_Instance = new FollwItApi();
                    }
                }
            }
            return s_Instance;
        }

        public string GetActionRestURI(RestAction action, string userName = "")
        {
            switch (action)
            {
                case RestAction.PostAuthenticate:
                    return String.Format(_baseRestURI, _apiKey, "user.authenticate");
                // For user name u, the result is the base, the API key, then
                // user.movie_collection/u, joined by slashes; the default empty name leaves the
                // path ending in a slash.
                case RestAction.GetMovieCollection:
                    return String.Format(_baseRestURI, _apiKey, 
                        String.Format("user.movie_collection/{0}", userName));
                case RestAction.GetTVShowCollection:
                    return String.Format(_baseRestURI, _apiKey, 
                        String.Format("user.tv_collection/{0}", userName));
                case RestAction.GetMovieSummary:
                    return String.Format(_baseRestURI, _apiKey, "movie.summary/movie_id/en");
                case RestAction.GetTVShowSummary:
                    // The path ends with the literal show_id, which callers replace with show_id/
                    // followed by the show number before sending.
                    return String.Format(_baseRestURI, _apiKey, "show.summary/show_id");
                case RestAction.GetUserProfile:
                    return String.Format(_baseRestURI, _apiKey, 
                        String.Format("user.public_profile/{0}", userName));
                case RestAction.PostMovieBulkAction:
                    return String.Format(_baseRestURI, _apiKey, "movie.bulk_action");
                case RestAction.PostMovieUncollection:
                    return String.Format(_baseRestURI, _apiKey, "movie.uncollection");
                case RestAction.PostMovieCollection:
                    return String.Format(_baseRestURI, _apiKey, "movie.collection");
                case RestAction.PostMovieUnwatched:
                    return String.Format(_baseRestURI, _apiKey, "movie.unwatched");
                case RestAction.PostMovieWatched:
                    return String.Format(_baseRestURI, _apiKey, "movie.watched");
                case RestAction.PostMovieUserstats:
                    return String.Format(_baseRestURI, _apiKey, "movie.userstats");
                case RestAction.PostMovieRate:
                    return String.Format(_baseRestURI, _apiKey, "movie.rate");
                default:
                    return String.Format(_baseRestURI, _apiKey);
            }
        }

        /// <summary>
        /// Appends the constant salt, hashes the UTF-8 bytes with SHA-1 and writes each of the 20
        /// hash bytes as two lowercase hex digits, giving a 40-character string.
        /// </summary>
        public string HashPassword(string password)
        {
            const string salt = "YOUR_PASSWORD_SALT";
            string saltedString = password + salt;
            var sha1 = new System.Security.Cryptography.SHA1Managed();
            var hash = sha1.ComputeHash(Encoding.UTF8.GetBytes(saltedString));
            System.Text.StringBuilder hashedPassword = new System.Text.StringBuilder();
            foreach (byte b in hash)
                hashedPassword.Append(b.ToString("x2"));
            return hashedPassword.ToString();
        }

        /// <summary>
        /// Raised from the web client's completion callback; the args are the
        /// DownloadStringCompletedEventArgs, so handlers cast them to read the result or error.
        /// </summary>
        public event EventHandler AuthenticateCompleted;

        public void AuthenticateAsync()
        {
            JObject jsonParams = new JObject(
                new JProperty("username", UserName),
                new JProperty("password", HashPassword(Password)));
            
            PostClient client = new PostClient(jsonParams.ToString());

            client.DownloadStringCompleted += (object sender, DownloadStringCompletedEventArgs e) =>
            {
                if (AuthenticateCompleted != null)
                    AuthenticateCompleted(this, e);
            };
            
            client.DownloadStringAsync(new Uri(GetActionRestURI(RestAction.PostAuthenticate), UriKind.Absolute));
        }
    }
}
