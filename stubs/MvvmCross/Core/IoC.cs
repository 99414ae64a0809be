// Stand-in for MvvmCross (not served by any registry here): the IoC container behind
// Mvx.IoCProvider and the CreatableTypes() registration conventions, written from how the app
// calls them (MvxApp.Initialize, the Android Setup, Resolve<T>() from constructors and statics).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using MvvmCross.IoC;

namespace MvvmCross
{
    public static class Mvx
    {
        private static IMvxIoCProvider _ioc;

        /// <summary>The current container; one is made on first use if no setup made one.</summary>
        public static IMvxIoCProvider IoCProvider => _ioc ?? MvxIoCProvider.Initialize();

        internal static void SetIoCProvider(IMvxIoCProvider provider) => _ioc = provider;
    }
}

namespace MvvmCross.IoC
{
    public interface IMvxIoCProvider
    {
        T Resolve<T>() where T : class;
        void RegisterType<TFrom, TTo>() where TFrom : class where TTo : class, TFrom;
        void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class;
        void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class;
    }

    /// <summary>
    /// Registrations map a type to a factory; the last registration of a type wins. An unregistered
    /// concrete class is built on the fly and Lazy&lt;T&gt; resolves T on first Value. Constructors
    /// are chosen greediest first among those whose parameters can all be supplied.
    /// </summary>
    public sealed class MvxIoCProvider : IMvxIoCProvider
    {
        private readonly Dictionary<Type, Func<object>> _factories = new Dictionary<Type, Func<object>>();
        [ThreadStatic] private static int _depth;

        /// <summary>Hook: installs a new, empty container as Mvx.IoCProvider (a setup calls it first).</summary>
        public static IMvxIoCProvider Initialize()
        {
            var provider = new MvxIoCProvider();
            Mvx.SetIoCProvider(provider);
            return provider;
        }

        public T Resolve<T>() where T : class => (T)Resolve(typeof(T));

        public void RegisterType<TFrom, TTo>() where TFrom : class where TTo : class, TFrom
            => Register(typeof(TFrom), () => IoCConstruct(typeof(TTo)));

        public void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class
            => Register(typeof(TInterface), () => theObject);

        public void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class
            => Register(typeof(TInterface), Once(() => theConstructor()));

        internal void Register(Type type, Func<object> factory)
        {
            lock (_factories) _factories[type] = factory;
        }

        /// <summary>A factory that runs once on first call; a failed run is retried next time.</summary>
        internal static Func<object> Once(Func<object> factory)
        {
            object gate = new object(), value = null;
            bool made = false;
            return () =>
            {
                lock (gate)
                {
                    if (!made) { value = factory(); made = true; }
                    return value;
                }
            };
        }

        internal bool IsRegistered(Type type)
        {
            lock (_factories) return _factories.ContainsKey(type);
        }

        internal bool CanResolve(Type type)
            => IsRegistered(type) || IsLazy(type) || IsConstructible(type);

        internal object Resolve(Type type)
        {
            Func<object> factory;
            lock (_factories) _factories.TryGetValue(type, out factory);
            if (factory != null) return factory();
            if (IsLazy(type))
                return typeof(MvxIoCProvider).GetMethod(nameof(MakeLazy), BindingFlags.NonPublic | BindingFlags.Instance)
                    .MakeGenericMethod(type.GetGenericArguments()[0]).Invoke(this, null);
            if (IsConstructible(type)) return IoCConstruct(type);
            throw new InvalidOperationException(
                $"MvvmCross IoC: cannot resolve {type.FullName}: nothing is registered for it (register it with RegisterType, RegisterSingleton or CreatableTypes() before resolving it).");
        }

        private Lazy<T> MakeLazy<T>() => new Lazy<T>(() => (T)Resolve(typeof(T)));

        private static bool IsLazy(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Lazy<>);

        private static bool IsConstructible(Type t)
            => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters && t != typeof(string) && !t.IsArray
               && !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructors().Length > 0;

        /// <summary>Builds a new instance of a concrete type, resolving its constructor's parameters.</summary>
        internal object IoCConstruct(Type type)
        {
            var ctor = type.GetConstructors()
                .OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault(c => c.GetParameters().All(p => CanResolve(p.ParameterType) || p.HasDefaultValue));
            if (ctor == null)
                throw new InvalidOperationException(
                    $"MvvmCross IoC: cannot construct {type.FullName}: no public constructor whose parameters are all registered.");
            if (++_depth > 64)
            {
                _depth = 0;
                throw new InvalidOperationException($"MvvmCross IoC: circular dependency while constructing {type.FullName}.");
            }
            try
            {
                var args = ctor.GetParameters()
                    .Select(p => CanResolve(p.ParameterType) || !p.HasDefaultValue ? Resolve(p.ParameterType) : p.DefaultValue)
                    .ToArray();
                return ctor.Invoke(args);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
            finally
            {
                if (_depth > 0) _depth--;
            }
        }
    }

    /// <summary>Result of AsInterfaces()/AsTypes(): the types an implementation is registered under.</summary>
    public class ServiceTypeAndImplementationTypePair
    {
        public ServiceTypeAndImplementationTypePair(List<Type> serviceTypes, Type implementationType)
        {
            ServiceTypes = serviceTypes;
            ImplementationType = implementationType;
        }

        public List<Type> ServiceTypes { get; }
        public Type ImplementationType { get; }
    }

    /// <summary>Registration conventions used on MvxApplication.CreatableTypes().</summary>
    public static class MvxTypeExtensions
    {
        public static IEnumerable<Type> EndingWith(this IEnumerable<Type> types, string endingWith)
            => types.Where(t => t.Name.EndsWith(endingWith, StringComparison.Ordinal));

        public static IEnumerable<ServiceTypeAndImplementationTypePair> AsInterfaces(this IEnumerable<Type> types)
            => types.Select(t => new ServiceTypeAndImplementationTypePair(t.GetInterfaces().ToList(), t));

        public static IEnumerable<ServiceTypeAndImplementationTypePair> AsTypes(this IEnumerable<Type> types)
            => types.Select(t => new ServiceTypeAndImplementationTypePair(new List<Type> { t }, t));

        /// <summary>One instance per implementation, built (with constructor injection) on first resolve.</summary>
        public static void RegisterAsLazySingleton(this IEnumerable<ServiceTypeAndImplementationTypePair> pairs)
        {
            var ioc = (MvxIoCProvider)Mvx.IoCProvider;
            foreach (var pair in pairs.ToList())
            {
                var implementation = pair.ImplementationType;
                var instance = MvxIoCProvider.Once(() => ioc.IoCConstruct(implementation));
                foreach (var service in pair.ServiceTypes)
                    ioc.Register(service, instance);
            }
        }
    }
}
