// Stand-in for WP7Contrib: the replaying messenger, the frame's navigation service, the transient storage kept in
// PhoneApplicationService.State for tombstoning, and the settings store kept in isolated storage between launches.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Reflection;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WP7Contrib.Common
{
    public class BaseModel
    {
    }
}

namespace WP7Contrib.Messaging
{
    /// <summary>
    /// A messenger that also hands a new registrant the last message of its type that was sent.
    /// </summary>
    public class LastMessageReplayMessenger : IMessenger
    {
        private readonly List<Tuple<Type, Delegate>> _registrations = new List<Tuple<Type, Delegate>>();
        private readonly Dictionary<Type, object> _lastMessages = new Dictionary<Type, object>();

        public void Register<TMessage>(object recipient, Action<TMessage> action)
        {
            _registrations.Add(Tuple.Create(typeof(TMessage), (Delegate)action));

            object lastMessage;
            if (_lastMessages.TryGetValue(typeof(TMessage), out lastMessage))
            {
                action((TMessage)lastMessage);
            }
        }

        public void Send<TMessage>(TMessage message)
        {
            _lastMessages[typeof(TMessage)] = message;
            foreach (Tuple<Type, Delegate> registration in _registrations.ToArray())
            {
                if (registration.Item1 == typeof(TMessage))
                {
                    ((Action<TMessage>)registration.Item2)(message);
                }
            }
        }
    }
}

namespace WP7Contrib.Services.Navigation
{
    public interface INavigationService
    {
        void Navigate(Uri source);

        void GoBack();
    }

    public class ApplicationFrameNavigationService : INavigationService
    {
        private readonly PhoneApplicationFrame _frame;

        public ApplicationFrameNavigationService(PhoneApplicationFrame frame)
        {
            _frame = frame;
        }

        public void Navigate(Uri source)
        {
            _frame.Navigate(source);
        }

        public void GoBack()
        {
            _frame.GoBack();
        }
    }
}

namespace WP7Contrib.Services.Storage
{
    public interface IStorage
    {
        T Read<T>(string key);

        void Write<T>(string key, T value);
    }

    public interface IStorageService
    {
        IStorage OpenTransient(string name);
    }

    public class StorageService : IStorageService
    {
        public StorageService(IEnumerable<Assembly> assemblies)
        {
        }

        public IStorage OpenTransient(string name)
        {
            return new TransientStorage(name);
        }

        private class TransientStorage : IStorage
        {
            private readonly string _name;

            public TransientStorage(string name)
            {
                _name = name;
            }

            public T Read<T>(string key)
            {
                object value;
                return PhoneApplicationService.Current.State.TryGetValue(_name + "." + key, out value) ? (T)value : default(T);
            }

            public void Write<T>(string key, T value)
            {
                PhoneApplicationService.Current.State[_name + "." + key] = value;
            }
        }
    }
}

namespace WP7Contrib.Services.Settings
{
    public interface IStoreSettings
    {
        bool TryToRead<T>(string key, out T value);

        void AddOrUpdate(string key, object value);
    }

    public class SettingsStore : IStoreSettings
    {
        private const string FileName = "Settings.json";

        public bool TryToRead<T>(string key, out T value)
        {
            JToken token;
            if (Load().TryGetValue(key, out token))
            {
                value = token.ToObject<T>();
                return true;
            }

            value = default(T);
            return false;
        }

        public void AddOrUpdate(string key, object value)
        {
            JObject settings = Load();
            settings[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
            using (IsolatedStorageFileStream stream = IsolatedStorageFile.GetUserStoreForApplication().OpenFile(FileName, FileMode.Create, FileAccess.Write))
            using (StreamWriter writer = new StreamWriter(stream))
            {
                writer.Write(settings.ToString(Formatting.None));
            }
        }

        private static JObject Load()
        {
            IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
            if (!store.FileExists(FileName))
            {
                return new JObject();
            }

            using (StreamReader reader = new StreamReader(store.OpenFile(FileName, FileMode.Open, FileAccess.Read)))
            {
                return JObject.Parse(reader.ReadToEnd());
            }
        }
    }
}
