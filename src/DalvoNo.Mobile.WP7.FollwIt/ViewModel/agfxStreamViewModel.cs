/*
 * Loads a friend's activity stream through AgFx. The nested loader requests the user-profile REST
 * action for the context's user name, parses the JSON reply and fills the StreamItem of a new view
 * model built from the context's Friend. The CachePolicy attribute keeps a loaded instance for 120
 * seconds.
 */
using System;
using AgFx;
using DalvoNo.Mobile.WP7.FollwIt.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DalvoNo.Mobile.WP7.FollwIt.ViewModel {
	[CachePolicy( CachePolicy.ValidCacheOnly, 120 )]
	public class agfxStreamViewModel : ModelItemBase<DalvoNo.Mobile.WP7.FollwIt.Model.StreamLoadContext>
	 {
        #region constructors

		
        public agfxStreamViewModel() : base( )
        {
            _stream = new StreamItem();
        }

		
        public agfxStreamViewModel( DalvoNo.Mobile.WP7.FollwIt.Model.Friend friend ) : base( new DalvoNo.Mobile.WP7.FollwIt.Model.StreamLoadContext ( friend ) )
        {
            _stream = new StreamItem();
        }

        #endregion

        #region properties
        
        public const string StreamPropertyName = "Stream";
        public DalvoNo.Mobile.WP7.FollwIt.Model.StreamItem Stream
        {
            get
            {
                return _stream;
            }

            // Stores value only when an item already exists and value is a different instance.
            // PropertyChanged is raised in every case, even when nothing was stored.
            set
            {
                if (!Object.ReferenceEquals(_stream ,null) && !Object.ReferenceEquals(_stream ,value))
                {
					_stream = value;                    
                }
				RaisePropertyChanged(StreamPropertyName);
            }
        }
        private DalvoNo.Mobile.WP7.FollwIt.Model.StreamItem _stream;
		#endregion properties        

        public class agfxStreamViewModelLoader : IDataLoader<DalvoNo.Mobile.WP7.FollwIt.Model.StreamLoadContext>
        {
            public object Deserialize( DalvoNo.Mobile.WP7.FollwIt.Model.StreamLoadContext loadContext, Type objectType, System.IO.Stream stream)
            {
                // The whole body is read into one string and parsed once, so the same JObject
                // feeds both the error check and the movie and episode lookups.
                var reader = new System.IO.StreamReader( stream );
                var json = reader.ReadToEnd();
                JObject jsonObj = JObject.Parse( json );
                

                agfxStreamViewModel data = new agfxStreamViewModel( loadContext.Friend );
                var serializer = new JsonSerializer();
                
                // A null Response after reading the body as FollwitAPIResponse means the body is
                // profile data. Otherwise the view model gets a fresh empty StreamItem.
                FollwitAPIResponse response = serializer.Deserialize(new JTokenReader(jsonObj), typeof( FollwitAPIResponse ) ) as FollwitAPIResponse;
                if( Object.ReferenceEquals( response.Response, null ) ) {
                    data.Stream.Friend = loadContext.Friend;

                    // Movie and episode are each optional and are set only when their token has
                    // child values, so an empty object leaves that property unset.
                    if( jsonObj["watched_movie"].HasValues ) {
                        Movie watchedMovie = serializer.Deserialize(new JTokenReader(jsonObj["watched_movie"]),typeof(Movie)) as Movie;
                        data.Stream.WatchedMovie = watchedMovie;                    
                    } 
                    if( jsonObj["watched_episode"].HasValues ) {
                        TVShow watchedEpisode = serializer.Deserialize(new JTokenReader(jsonObj["watched_episode"]), typeof( TVShow ) ) as TVShow;
                        data.Stream.WatchedTVShow = watchedEpisode;
                    }
                } else {
                    data.Stream = new StreamItem();
                }
                
                

                return data;
            }

            public LoadRequest GetLoadRequest( DalvoNo.Mobile.WP7.FollwIt.Model.StreamLoadContext loadContext, Type objectType )
            {
                // The URI comes from the shared FollwItApi instance for GetUserProfile and the
                // context's UserName.
                return new WebLoadRequest( loadContext, new Uri( DalvoNo.Mobile.WP7.FollwIt.Model.FollwItApi.GetInstance().GetActionRestURI( RestAction.GetUserProfile,loadContext.UserName ) ) );
            }
        }
	}
}
