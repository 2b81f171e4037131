// Stand-in for AgFx (the data-loading framework): DataManager loads a model item through the IDataLoader nested in
// its type, caches it for the seconds of its [CachePolicy], and calls back on the phone's UI dispatcher.
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows;

namespace AgFx
{
    /// <summary>
    /// This stub has only ValidCacheOnly; AgFx's CachePolicy also offers other policies, such as
    /// NoCache and CacheThenRefresh.
    /// </summary>
    public enum CachePolicy
    {
        ValidCacheOnly
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CachePolicyAttribute : Attribute
    {
        public CachePolicyAttribute(CachePolicy cachePolicy, int cacheTimeInSeconds)
        {
            CachePolicy = cachePolicy;
            CacheTimeInSeconds = cacheTimeInSeconds;
        }

        public CachePolicy CachePolicy { get; private set; }

        public int CacheTimeInSeconds { get; private set; }
    }

    public class LoadContext
    {
        public LoadContext(object identity)
        {
            Identity = identity;
        }

        public object Identity { get; private set; }
    }

    public interface IDataLoader<T> where T : LoadContext
    {
        LoadRequest GetLoadRequest(T loadContext, Type objectType);

        object Deserialize(T loadContext, Type objectType, Stream stream);
    }

    public abstract class LoadRequest
    {
        protected LoadRequest(LoadContext loadContext)
        {
            LoadContext = loadContext;
        }

        public LoadContext LoadContext { get; private set; }

        public abstract Stream Execute();
    }

    public class WebLoadRequest : LoadRequest
    {
        private static readonly HttpClient s_client = new HttpClient();

        public WebLoadRequest(LoadContext loadContext, Uri uri)
            : base(loadContext)
        {
            Uri = uri;
        }

        public Uri Uri { get; private set; }

        public override Stream Execute()
        {
            HttpResponseMessage response = s_client.GetAsync(Uri).GetAwaiter().GetResult();
            response.EnsureSuccessStatusCode();
            return new MemoryStream(response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult());
        }
    }

    public class ModelItemBase<T> : INotifyPropertyChanged where T : LoadContext
    {
        public ModelItemBase()
        {
        }

        public ModelItemBase(T loadContext)
        {
            LoadContext = loadContext;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public T LoadContext { get; private set; }

        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    public class BatchObservableCollection<T> : ObservableCollection<T>
    {
    }

    public class DataManager
    {
        private static readonly DataManager s_current = new DataManager();
        /// <summary>
        /// The cache here lives only in memory; AgFx also keeps loaded items in isolated storage,
        /// so they survive a restart.
        /// </summary>
        private readonly ConcurrentDictionary<Tuple<Type, object>, Tuple<object, DateTime>> _cache = new ConcurrentDictionary<Tuple<Type, object>, Tuple<object, DateTime>>();

        public static DataManager Current
        {
            get { return s_current; }
        }

        /// <summary>
        /// Returns nothing in this stub; AgFx's Load returns the item at once and fills it in when
        /// the load completes.
        /// </summary>
        public void Load<T>(object id, Action<T> completed, Action<Exception> error) where T : class
        {
            Load(id, completed, error, true);
        }

        public void Refresh<T>(object id, Action<T> completed, Action<Exception> error) where T : class
        {
            Load(id, completed, error, false);
        }

        private void Load<T>(object id, Action<T> completed, Action<Exception> error, bool useCache) where T : class
        {
            // The load context is T's: ModelItemBase<TContext>, made from the id by its constructor that takes the id.
            Type contextType = typeof(T).BaseType.GetGenericArguments()[0];
            LoadContext loadContext = (LoadContext)Activator.CreateInstance(contextType, id);
            Tuple<Type, object> key = Tuple.Create(typeof(T), loadContext.Identity);

            Tuple<object, DateTime> cached;
            if (useCache && _cache.TryGetValue(key, out cached) && cached.Item2 > DateTime.UtcNow)
            {
                Deployment.Current.Dispatcher.BeginInvoke(() => completed((T)cached.Item1));
                return;
            }

            CachePolicyAttribute policy = typeof(T).GetCustomAttribute<CachePolicyAttribute>();
            Type loaderType = typeof(T).GetNestedTypes().Single(type => typeof(IDataLoader<>).MakeGenericType(contextType).IsAssignableFrom(type));
            object loader = Activator.CreateInstance(loaderType);

            Deployment.Current.Dispatcher.BeginBackgroundWork(() =>
            {
                try
                {
                    LoadRequest request = (LoadRequest)Invoke(loader, "GetLoadRequest", loadContext, typeof(T));
                    using (Stream stream = request.Execute())
                    {
                        T value = (T)Invoke(loader, "Deserialize", loadContext, typeof(T), stream);
                        int seconds = policy == null ? 0 : policy.CacheTimeInSeconds;
                        _cache[key] = Tuple.Create((object)value, DateTime.UtcNow.AddSeconds(seconds));
                        return () => completed(value);
                    }
                }
                catch (Exception ex)
                {
                    return () => error(ex);
                }
            });
        }

        private static object Invoke(object loader, string methodName, params object[] arguments)
        {
            try
            {
                return loader.GetType().GetMethod(methodName).Invoke(loader, arguments);
            }
            catch (TargetInvocationException ex)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }
    }
}
