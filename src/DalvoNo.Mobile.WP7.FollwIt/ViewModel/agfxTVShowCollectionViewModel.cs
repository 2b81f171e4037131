/*
 * Loads a user's TV show collection through AgFx, cached for 3600 seconds. GetLoadRequest builds
 * the web request for the GetTVShowCollection action. Deserialize turns the JSON array reply into
 * TVShow items added to a new view model for the same user name. Parse or mapping failures surface
 * as TVShowLoadException.
 */
using System;
using AgFx;
using DalvoNo.Mobile.WP7.FollwIt.Model;
using DalvoNo.Mobile.WP7.FollwIt.Framework;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DalvoNo.Mobile.WP7.FollwIt.ViewModel {
	[CachePolicy( CachePolicy.ValidCacheOnly, 3600 )]
	public class agfxTVShowCollectionViewModel : ModelItemBase<DalvoNo.Mobile.WP7.FollwIt.Model.TVShowCollectionLoadContext>
	 {
        #region constructors

		
        public agfxTVShowCollectionViewModel() : base(  )
        {
        }

		
        public agfxTVShowCollectionViewModel( string userName ) : base( new DalvoNo.Mobile.WP7.FollwIt.Model.TVShowCollectionLoadContext ( userName ) )
        {
        }

        #endregion

        #region properties
        
        public const string TVShowsPropertyName = "TVShows";
        public System.Collections.ObjectModel.ObservableCollection<DalvoNo.Mobile.WP7.FollwIt.Model.TVShow> TVShows
        {
            get
            {
                return _tvShows;
            }

            // Assigning does not swap the collection: value's items are copied into the existing
            // collection after clearing it, so anything bound to it sees the new items. Assigning
            // the same instance copies nothing, and PropertyChanged fires either way.
            set
            {
                if (!Object.ReferenceEquals(_tvShows ,null))
                {
        	
					if (!Object.ReferenceEquals(_tvShows ,value))
					{
						_tvShows.Clear();
						foreach(var item in value)
						{
							_tvShows.Add(item);
						}
					}           
                }
				RaisePropertyChanged(TVShowsPropertyName);
            }
        }
        /// <summary>
        /// Created with the view model and not reassigned in this class, which the setter's copy-in
        /// approach relies on.
        /// </summary>
        private AgFx.BatchObservableCollection<DalvoNo.Mobile.WP7.FollwIt.Model.TVShow> _tvShows = new BatchObservableCollection<TVShow>();
		#endregion properties        

        public class agfxTVShowCollectionViewModelLoader : IDataLoader<DalvoNo.Mobile.WP7.FollwIt.Model.TVShowCollectionLoadContext>
        {
            public object Deserialize( DalvoNo.Mobile.WP7.FollwIt.Model.TVShowCollectionLoadContext loadContext, Type objectType, System.IO.Stream stream)
            {
                agfxTVShowCollectionViewModel data = new agfxTVShowCollectionViewModel( loadContext.UserName );
                var reader = new System.IO.StreamReader( stream );
                var json = reader.ReadToEnd();
                
                try {
                    JArray array = JArray.Parse( json );
                    JsonSerializer serializer = new JsonSerializer();
                    // Each array element becomes one TVShow, added in array order. An empty array
                    // yields an empty collection.
                    foreach(JToken token in array)
                    {
                        TVShow tvShow = serializer.Deserialize(new JTokenReader(token ),typeof(TVShow)) as TVShow;
                        data.TVShows.Add( tvShow );
                    }
                } catch( Exception ex ) {
                    if( !Object.ReferenceEquals( json, null ) ) {
                        throw new TVShowLoadException( "Error while loading TV Show Collection" + System.Environment.NewLine + json, ex );
                    }
                    throw new TVShowLoadException( "Error while loading TV Show Collection", ex );
                }
                

                return data;
            }

            public LoadRequest GetLoadRequest( DalvoNo.Mobile.WP7.FollwIt.Model.TVShowCollectionLoadContext loadContext, Type objectType )
            {
                // Follows the stream loader's URI pattern, using the GetTVShowCollection action
                // and the context's UserName.
                return new WebLoadRequest( loadContext, new Uri( DalvoNo.Mobile.WP7.FollwIt.Model.FollwItApi.GetInstance().GetActionRestURI( RestAction.GetTVShowCollection, loadContext.UserName) ) );
            }
        }
	}
}
