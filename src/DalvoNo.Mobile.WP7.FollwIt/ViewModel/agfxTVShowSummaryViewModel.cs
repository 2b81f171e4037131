/*
 * Loads one TV show summary through AgFx and caches it. The nested loader builds the show summary
 * address for the context's show number. It then deserializes the whole JSON reply into a
 * TVShowSummary, which is stored in TVShowDetail.
 */
using System;
using System.IO;
using AgFx;
using DalvoNo.Mobile.WP7.FollwIt.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
namespace DalvoNo.Mobile.WP7.FollwIt.ViewModel
{
	/// <summary>
	/// Cached results are used only while valid, for 2678400 seconds, which is 31 days.
	/// </summary>
	[CachePolicy(CachePolicy.ValidCacheOnly, 2678400)]
	public  class agfxTVShowSummaryViewModel: ModelItemBase<TVShowSummaryLoadContext>
	{
        #region Partial class methods
        public class agfxTVShowSummaryViewModelLoader : IDataLoader<TVShowSummaryLoadContext>
        {
            public object Deserialize(TVShowSummaryLoadContext loadContext, Type objectType, Stream stream)
            {
                    StreamReader sr = new StreamReader(stream);
                    string json = sr.ReadToEnd();
                    JObject jo = JObject.Parse(json);
                    agfxTVShowSummaryViewModel viewobject = new agfxTVShowSummaryViewModel(loadContext.TVShowID);
                    JsonSerializer js = new JsonSerializer();
                    // The root JSON object itself is mapped, not a nested property, so the reply
                    // must carry the summary fields at top level.
                    TVShowSummary newtvShowDetail = (TVShowSummary)js.Deserialize(new JTokenReader(jo), typeof(TVShowSummary));
                    viewobject.TVShowDetail = newtvShowDetail;
                    return viewobject;

            }

            public LoadRequest GetLoadRequest(TVShowSummaryLoadContext loadContext, Type objectType)
            {
                string actionURI = FollwItApi.GetInstance().GetActionRestURI(RestAction.GetTVShowSummary, "");
                // Inserts the show number after the show_id segment; for show 42 the path becomes
                // show.summary/show_id/42. Replace rewrites every occurrence of that text in the
                // address.
                actionURI = actionURI.Replace("show_id", String.Format("show_id/{0}", loadContext.TVShowID.ToString()));
                return new WebLoadRequest(loadContext, new Uri(actionURI));
            }

        }
        #endregion Partial class methods
        
        #region class properties
        public const string TVShowDetailPropertyName = "TVShowDetail";
        private TVShowSummary _tvShowDetail = null;
        public TVShowSummary TVShowDetail
        {
        	get
        	{
        		return _tvShowDetail;
        	}
        	
        	set
        	{
        		// Assigning an equal value returns early, so no change notification is raised.
        		if (_tvShowDetail == value)
        		{
        			return;
        		}
        		
        		_tvShowDetail = value;
        		RaisePropertyChanged(TVShowDetailPropertyName);
        	}
        }
        #endregion class properties
        public agfxTVShowSummaryViewModel()
            : base()
        {
        }

        public agfxTVShowSummaryViewModel(int tvShowID)
            : base(new TVShowSummaryLoadContext(tvShowID))
        {
        }
	}

}
