// Stand-in for Funq (the dependency container that BootStrapper configures).
using System;
using System.Collections.Generic;

namespace Funq
{
    /// <summary>
    /// The dependency container: each registered type is made once per container, when it is first resolved.
    /// </summary>
    public class Container : IDisposable
    {
        private readonly Dictionary<Type, Func<Container, object>> _factories = new Dictionary<Type, Func<Container, object>>();
        private readonly Dictionary<Type, object> _instances = new Dictionary<Type, object>();

        public void Register<T>(Func<Container, T> factory)
        {
            _factories[typeof(T)] = container => factory(container);
        }

        public T Resolve<T>()
        {
            object instance;
            if (!_instances.TryGetValue(typeof(T), out instance))
            {
                instance = _factories[typeof(T)](this);
                _instances[typeof(T)] = instance;
            }

            return (T)instance;
        }

        public void Dispose()
        {
            foreach (object instance in _instances.Values)
            {
                IDisposable disposable = instance as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }

            _instances.Clear();
        }
    }
}
