// Stand-in for MvvmCross 3's IoC (Cirrious.CrossCore): Mvx and the CreatableTypes registration chain.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Cirrious.CrossCore
{
    public static class Mvx
    {
        private static ConcurrentDictionary<Type, Func<object>> registry = new ConcurrentDictionary<Type, Func<object>>();

        /// <summary>Empties the container, as a new setup does.</summary>
        public static void Initialize()
        {
            registry = new ConcurrentDictionary<Type, Func<object>>();
        }

        public static void RegisterSingleton<TInterface>(TInterface instance)
        {
            RegisterSingleton(typeof(TInterface), () => instance);
        }

        public static void RegisterSingleton(Type type, Func<object> creator)
        {
            // Every Resolve calls the creator again, unlike MvvmCross, which calls it once and
            // keeps the object it made.
            registry[type] = creator;
        }

        public static T Resolve<T>()
        {
            Func<object> creator;
            if (!registry.TryGetValue(typeof(T), out creator))
                throw new InvalidOperationException("Nothing is registered for " + typeof(T).Name);
            return (T)creator();
        }

        public static bool TryResolve<T>(out T resolved)
        {
            Func<object> creator;
            resolved = registry.TryGetValue(typeof(T), out creator) ? (T)creator() : default(T);
            return creator != null;
        }

        /// <summary>MvvmCross's trace at error level, which the phone keeps in its log: here, standard error.</summary>
        public static void Error(string format, params object[] args)
        {
            Console.Error.WriteLine(format, args);
        }
    }
}

namespace Cirrious.CrossCore.IoC
{
    public static class MvxTypeExtensions
    {
        public static IEnumerable<Type> EndingWith(this IEnumerable<Type> types, string endingWith)
        {
            return types.Where(t => t.Name.EndsWith(endingWith));
        }

        public static IEnumerable<KeyValuePair<Type, Type[]>> AsInterfaces(this IEnumerable<Type> types)
        {
            return types.Select(t => new KeyValuePair<Type, Type[]>(t, t.GetInterfaces()));
        }

        public static void RegisterAsLazySingleton(this IEnumerable<KeyValuePair<Type, Type[]>> pairs)
        {
            foreach (var pair in pairs)
            {
                var instance = new Lazy<object>(() => Activator.CreateInstance(pair.Key));
                foreach (var service in pair.Value)
                    Mvx.RegisterSingleton(service, () => instance.Value);
            }
        }
    }
}
