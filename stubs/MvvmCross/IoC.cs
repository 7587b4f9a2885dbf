// Stand-in for MvvmCross (not served here): Mvx.IoCProvider, the IoC container with constructor injection and lazy singletons.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using MvvmCross.IoC;

namespace MvvmCross
{
    public static class Mvx
    {
        /// <summary>
        /// Starts as an empty container here, whereas in MvvmCross it is null until
        /// MvxIoCProvider.Initialize runs.
        /// </summary>
        public static IMvxIoCProvider IoCProvider { get; set; } = new MvxIoCProvider();
    }
}

namespace MvvmCross.IoC
{
    public interface IMvxIoCProvider
    {
        bool CanResolve<T>() where T : class;
        bool CanResolve(Type type);
        T Resolve<T>() where T : class;
        object Resolve(Type type);
        void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class;
        void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class;
        void RegisterSingleton(Type tInterface, Func<object> theConstructor);
        void RegisterType<TFrom, TTo>() where TFrom : class where TTo : class, TFrom;
        T IoCConstruct<T>() where T : class;
        object IoCConstruct(Type type);
    }

    public class MvxIoCResolveException : Exception
    {
        public MvxIoCResolveException(string message) : base(message)
        {
        }
    }

    public class MvxIoCProvider : IMvxIoCProvider
    {
        // Every lazy singleton is built under this one re-entrant lock: constructors resolve
        // further singletons on the same thread, other threads wait for the first build.
        private readonly object _singletonLock = new object();
        private readonly ConcurrentDictionary<Type, Func<object>> _resolvers = new ConcurrentDictionary<Type, Func<object>>();

        // Starts a fresh, empty container and makes it Mvx.IoCProvider.
        public static IMvxIoCProvider Initialize()
        {
            // Each call replaces Mvx.IoCProvider with a new, empty container and drops every
            // registration made so far, whereas MvvmCross returns the provider it already has when
            // Initialize is called again.
            var provider = new MvxIoCProvider();
            Mvx.IoCProvider = provider;
            return provider;
        }

        public bool CanResolve<T>() where T : class => CanResolve(typeof(T));

        public bool CanResolve(Type type) => _resolvers.ContainsKey(type);

        public T Resolve<T>() where T : class => (T)Resolve(typeof(T));

        public object Resolve(Type type)
        {
            if (!_resolvers.TryGetValue(type, out var resolver))
                throw new MvxIoCResolveException($"Failed to resolve type {type.FullName}");
            return resolver();
        }

        public void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class
        {
            _resolvers[typeof(TInterface)] = () => theObject;
        }

        public void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class
        {
            RegisterSingleton(typeof(TInterface), theConstructor);
        }

        public void RegisterSingleton(Type tInterface, Func<object> theConstructor)
        {
            object instance = null;
            var state = 0; // 0 not built, 1 building, 2 built
            _resolvers[tInterface] = () =>
            {
                if (System.Threading.Volatile.Read(ref state) == 2)
                    return instance;
                lock (_singletonLock)
                {
                    if (state == 1)
                        throw new MvxIoCResolveException($"Circular dependency while building {tInterface.FullName}");
                    if (state == 0)
                    {
                        state = 1;
                        try
                        {
                            instance = theConstructor();
                        }
                        catch
                        {
                            state = 0;
                            throw;
                        }
                        System.Threading.Volatile.Write(ref state, 2);
                    }
                    return instance;
                }
            };
        }

        public void RegisterType<TFrom, TTo>() where TFrom : class where TTo : class, TFrom
        {
            _resolvers[typeof(TFrom)] = () => IoCConstruct(typeof(TTo));
        }

        public T IoCConstruct<T>() where T : class => (T)IoCConstruct(typeof(T));

        // Uses the public constructor with the most parameters that all resolve.
        public object IoCConstruct(Type type)
        {
            var ctor = type.GetConstructors()
                .OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault(c => c.GetParameters().All(p => CanResolve(p.ParameterType)));
            if (ctor == null)
                throw new MvxIoCResolveException($"No constructor of {type.FullName} has parameters that all resolve");
            var args = ctor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray();
            try
            {
                return ctor.Invoke(args);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }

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

    public static class MvxTypeExtensions
    {
        public static IEnumerable<Type> EndingWith(this IEnumerable<Type> types, string endingWith)
            => types.Where(t => t.Name.EndsWith(endingWith, StringComparison.Ordinal));

        public static IEnumerable<ServiceTypeAndImplementationTypePair> AsInterfaces(this IEnumerable<Type> types)
            => types.Select(t => new ServiceTypeAndImplementationTypePair(t.GetInterfaces().ToList(), t));

        public static IEnumerable<ServiceTypeAndImplementationTypePair> AsTypes(this IEnumerable<Type> types)
            => types.Select(t => new ServiceTypeAndImplementationTypePair(new List<Type> { t }, t));

        // One lazy instance per implementation type, shared by all of its service types.
        public static void RegisterAsLazySingleton(this IEnumerable<ServiceTypeAndImplementationTypePair> pairs)
        {
            var provider = Mvx.IoCProvider;
            foreach (var pair in pairs)
            {
                if (pair.ServiceTypes.Count == 0)
                    continue;
                var implementationType = pair.ImplementationType;
                object instance = null;
                // Runs under the container's singleton lock, so the shared instance is built once.
                Func<object> create = () => instance ?? (instance = provider.IoCConstruct(implementationType));
                foreach (var serviceType in pair.ServiceTypes)
                    provider.RegisterSingleton(serviceType, create);
            }
        }
    }

    // Only referenced by the Android head's linker hints.
    public class MvxPropertyInjector
    {
    }
}
