using System;
using AgFx;
using DalvoNo.Mobile.WP7.FollwIt.Framework;
using DalvoNo.Mobile.WP7.FollwIt.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DalvoNo.Mobile.WP7.FollwIt.ViewModel
{
    /// <summary>
    /// AgFx keeps a loaded collection for 3600 seconds (one hour) and uses only a cache entry that
    /// is still valid.
    /// </summary>
    [CachePolicy(CachePolicy.ValidCacheOnly, 3600)]
    public class agfxMovieCollectionViewModel : ModelItemBase<MovieCollectionLoadContext>
    {
        #region constructors

        public agfxMovieCollectionViewModel() : base()
        {
        }

        public agfxMovieCollectionViewModel(string userName) : base(new MovieCollectionLoadContext(userName))
        {
        }

        #endregion

        #region properties

        public const string MoviesPropertyName = "Movies";
        private BatchObservableCollection<Movie> _movies = new BatchObservableCollection<Movie>();
        public System.Collections.ObjectModel.ObservableCollection<Movie> Movies
        {
            get
            {
                return _movies;
            }

            // Items are copied into the existing collection instead of replacing it, so anything
            // bound to that instance keeps working. Assigning the same instance only raises the
            // change, and a null value throws in the loop.
            set
            {
                if (!Object.ReferenceEquals(_movies, null))
                {

                    if (!Object.ReferenceEquals(_movies, value))
                    {
                        _movies.Clear();
                        foreach (var item in value)
                        {
                            _movies.Add(item);
                        }
                    }
                }
                RaisePropertyChanged(MoviesPropertyName);
            }
        }
        #endregion properties

        public class agfxMovieCollectionViewModelLoader : IDataLoader<MovieCollectionLoadContext>
        {
            /// <summary>
            /// The body must be a JSON array, and each element becomes one Movie. Any failure is
            /// wrapped in a FollwitException that carries the raw body.
            /// </summary>
            public object Deserialize(MovieCollectionLoadContext loadContext, Type objectType, System.IO.Stream stream)
            {
                agfxMovieCollectionViewModel data = new agfxMovieCollectionViewModel(loadContext.UserName);
                var reader = new System.IO.StreamReader(stream);
                var json = reader.ReadToEnd();

                try
                {
                    JArray array = JArray.Parse(json);
                    JsonSerializer serializer = new JsonSerializer();
                    foreach (JToken token in array)
                    {
                        // A JSON null element deserializes to null, and that null is still added.
                        Movie movie = serializer.Deserialize(new JTokenReader(token), typeof(Movie)) as Movie;
                        data.Movies.Add(movie);
                    }
                }
                catch (Exception ex)
                {
                    throw new FollwitException("Error while loading Movie Collection" + System.Environment.NewLine + json, ex);
                }

                return data;
            }

            public LoadRequest GetLoadRequest(MovieCollectionLoadContext loadContext, Type objectType)
            {
                // The URI is built by the shared FollwItApi for this context's user.
                return new WebLoadRequest(loadContext, new Uri(FollwItApi.GetInstance().GetActionRestURI(RestAction.GetMovieCollection, loadContext.UserName)));
            }
        }
    }
}
