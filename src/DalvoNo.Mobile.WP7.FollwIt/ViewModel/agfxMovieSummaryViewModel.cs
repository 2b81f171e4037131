/*
 * An AgFx model item for one movie's summary. Its nested loader builds the request address from
 * the movie summary action and the movie id, and turns the JSON reply into a MovieSummary held by
 * a new item. The CachePolicy keeps a loaded summary valid for 2678400 seconds, which is 31 days.
 */
using System;
using System.IO;
using AgFx;
using DalvoNo.Mobile.WP7.FollwIt.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DalvoNo.Mobile.WP7.FollwIt.ViewModel
{
    [CachePolicy(CachePolicy.ValidCacheOnly, 2678400)]
    public class agfxMovieSummaryViewModel : ModelItemBase<MovieSummaryLoadContext>
    {
        #region Partial class methods
        /// <summary>
        /// DataManager finds this loader as the nested type that implements IDataLoader for
        /// MovieSummaryLoadContext, and creates it through its public parameterless constructor.
        /// </summary>
        public class agfxMovieSummaryViewModelLoader : IDataLoader<MovieSummaryLoadContext>
        {
            public object Deserialize(MovieSummaryLoadContext loadContext, Type objectType, Stream stream)
            {
                StreamReader sr = new StreamReader(stream);
                string json = sr.ReadToEnd();
                JObject jo = JObject.Parse(json);
                agfxMovieSummaryViewModel viewobject = new agfxMovieSummaryViewModel(loadContext.MovieID);
                JsonSerializer js = new JsonSerializer();
                // Json.NET's default serializer maps the reply onto MovieSummary; reply fields
                // with no matching member are ignored by default.
                viewobject.MovieSummary = (MovieSummary)js.Deserialize(new JTokenReader(jo), typeof(MovieSummary));
                return viewobject;
            }

            public LoadRequest GetLoadRequest(MovieSummaryLoadContext loadContext, Type objectType)
            {
                string actionURI = FollwItApi.GetInstance().GetActionRestURI(RestAction.GetMovieSummary, "");
                // Every occurrence of the text movie_id in the action URL gets the id appended;
                // for id 42, ".../movie_id" becomes ".../movie_id/42". If the text is absent, the
                // URL is used unchanged.
                actionURI = actionURI.Replace("movie_id", String.Format("movie_id/{0}", loadContext.MovieID.ToString()));
                return new WebLoadRequest(loadContext, new Uri(actionURI));
            }
        }
        #endregion Partial class methods

        #region class properties
        public const string MovieSummaryPropertyName = "MovieSummary";
        private MovieSummary _movieSummary = null;
        public MovieSummary MovieSummary
        {
            get
            {
                return _movieSummary;
            }

            set
            {
                // Compares references unless MovieSummary overloads ==, so assigning the same
                // object raises no change.
                if (_movieSummary == value)
                {
                    return;
                }

                _movieSummary = value;
                RaisePropertyChanged(MovieSummaryPropertyName);
            }
        }
        #endregion class properties

        /// <summary>
        /// Leaves LoadContext null; only the other constructor sets it.
        /// </summary>
        public agfxMovieSummaryViewModel()
            : base()
        {
        }

        public agfxMovieSummaryViewModel(int movieID)
            : base(new MovieSummaryLoadContext(movieID))
        {
        }
    }
}
