// Stand-in for XLabs.IoC (not served by any registry): the resolver and container that
// MainActivity registers the device with and App.OnStart resolves it from.
using System;
using System.Collections.Generic;

namespace XLabs.Ioc
{
    public interface IResolver
    {
        T Resolve<T>() where T : class;
    }

    public static class Resolver
    {
        private static IResolver _resolver;

        public static void SetResolver(IResolver resolver)
        {
            _resolver = resolver;
        }

        public static T Resolve<T>() where T : class
        {
            return _resolver?.Resolve<T>();
        }
    }

    public class SimpleContainer : IResolver
    {
        private readonly Dictionary<Type, Func<IResolver, object>> _registrations = new Dictionary<Type, Func<IResolver, object>>();

        public SimpleContainer Register<T>(Func<IResolver, T> func) where T : class
        {
            _registrations[typeof(T)] = func;
            return this;
        }

        public IResolver GetResolver()
        {
            return this;
        }

        public T Resolve<T>() where T : class
        {
            Func<IResolver, object> func;
            return _registrations.TryGetValue(typeof(T), out func) ? (T)func(this) : null;
        }
    }
}
