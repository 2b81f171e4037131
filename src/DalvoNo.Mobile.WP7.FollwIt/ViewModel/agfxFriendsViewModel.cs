/*
 * Loads a user's friend list through AgFx and caches it. The nested loader requests the user
 * profile action from FollwItApi. It then turns the JSON reply into a new view model holding
 * Friend objects, which are exposed through the observable Friends property.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using AgFx;
using DalvoNo.Mobile.WP7.FollwIt.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DalvoNo.Mobile.WP7.FollwIt.ViewModel
{
	/// <summary>
	/// Cached results are used only while valid, for 3600 seconds, which is one hour.
	/// </summary>
	[CachePolicy(CachePolicy.ValidCacheOnly, 3600)]
	public class agfxFriendsViewModel : ModelItemBase<UserProfileLoadContext>
	{
        #region Partial class methods
        public class agfxFriendsViewModelLoader : IDataLoader<UserProfileLoadContext>
        {
            public object Deserialize(UserProfileLoadContext loadContext, Type objectType, Stream stream)
            {
                StreamReader sr = new StreamReader(stream);
                string json = sr.ReadToEnd();
                JObject jo = JObject.Parse(json);
                agfxFriendsViewModel viewobject = new agfxFriendsViewModel(loadContext.UserName);
                JsonSerializer js = new JsonSerializer();
                // The reply must contain a friends array; each element is deserialized on its own
                // into a Friend and appended in order.
                foreach (JToken jt in jo["friends"])
                {
                    Friend fri = (Friend)js.Deserialize(new JTokenReader(jt), typeof(Friend));
                    viewobject.Friends.Add(fri);
                }
                return viewobject;
            }

            public LoadRequest GetLoadRequest(UserProfileLoadContext loadContext, Type objectType)
            {
                // Requests the user's public profile action, with the context's user name as the
                // last path segment.
                return new WebLoadRequest(loadContext, new Uri(FollwItApi.GetInstance().GetActionRestURI(RestAction.GetUserProfile,loadContext.UserName)));
            }

        }
        #endregion Partial class methods
        
        #region class properties
        public const string FriendsPropertyName = "Friends";
        private BatchObservableCollection<Friend> _friends = new BatchObservableCollection<Friend>();
        public ObservableCollection<Friend> Friends
        {
            get
            {
                return _friends;
            }
            set
            {
                // Elements are copied into the existing collection rather than replacing it, so
                // bindings to that instance see the change. Passing the same instance skips the
                // clear, which would otherwise empty the source before copying.
                if (!Object.ReferenceEquals(_friends, null))
                {
                    if (_friends != value)
                    {
                        _friends.Clear();
                        foreach (Friend element in value)
                        {
                            _friends.Add(element);
                        }
                    }
                }
                RaisePropertyChanged(FriendsPropertyName);
            }
        }
        #endregion class properties
        public agfxFriendsViewModel()
            : base()
        {
        }

        public agfxFriendsViewModel(string userName)
            : base(new UserProfileLoadContext(userName))
        {
        }
	}

}
