using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DorvaLin.Core.Base.Service;

namespace DorvaLin.Core.Base
{
    /// <summary>
    /// The app's service locator. Each service type has one registration; registering the same type
    /// again replaces the earlier one. Singletons registered lazily are built on first use, once;
    /// transients are built on every use. Building a type picks its constructor with the most
    /// parameters that can all be supplied, and fills them with registered services.
    /// </summary>
    public static class IOC
    {
        private static readonly ConcurrentDictionary<Type, Func<object>> _registrations = new ConcurrentDictionary<Type, Func<object>>();

        public static void RegisterSingleton<TService>(TService instance)
        {
            Register(typeof(TService), () => instance);
        }

        public static void RegisterSingletonLazy<TService, TImplementation>()
            where TImplementation : TService
        {
            RegisterLazy(typeof(TService), () => Build(typeof(TImplementation), null));
        }

        public static void RegisterSingletonLazy<TService>(Type implementationType)
        {
            RegisterLazy(typeof(TService), () => Build(implementationType, null));
        }

        public static void RegisterSingletonLazy<TService>(Func<TService> factory)
        {
            RegisterLazy(typeof(TService), () => factory());
        }

        /// <summary>
        /// The implementation gets the value of <paramref name="parameterFactory"/> for its
        /// constructor parameter of type TParameter, and registered services for the others.
        /// </summary>
        public static void RegisterSingletonLazy<TService, TImplementation, TParameter>(Func<TParameter> parameterFactory)
            where TImplementation : TService
        {
            RegisterLazy(typeof(TService), () => Build(typeof(TImplementation), new Dictionary<Type, object> { { typeof(TParameter), parameterFactory() } }));
        }

        public static void RegisterTransient<TService, TImplementation>()
            where TImplementation : TService
        {
            Register(typeof(TService), () => Build(typeof(TImplementation), null));
        }

        /// <summary>
        /// TService resolves to whatever TTarget resolves to at the time of the call.
        /// </summary>
        public static void RegisterMapping<TService, TTarget>()
        {
            RegisterAlias(typeof(TService), typeof(TTarget));
        }

        public static void RegisterServiceDeclaration(IServiceDeclaration serviceDeclaration)
        {
            switch (serviceDeclaration)
            {
                case ServiceInstance instance:
                    Register(instance.InterfaceType, () => instance.Instance);
                    break;
                case ServiceImplementation implementation:
                    RegisterLazy(implementation.InterfaceType, () => Build(implementation.ImplementationType, null));
                    break;
                case ServiceAlias alias:
                    RegisterAlias(alias.InterfaceType, alias.MainInterfaceType);
                    break;
                case ServiceDecorator decorator:
                    RegisterDecorator(decorator);
                    break;
                default:
                    throw new ArgumentException("Unknown service declaration " + serviceDeclaration?.GetType().FullName, nameof(serviceDeclaration));
            }
        }

        /// <summary>
        /// The registered service, or the default of T when nothing is registered under T.
        /// </summary>
        public static T Resolve<T>()
        {
            return _registrations.TryGetValue(typeof(T), out Func<object> factory) ? (T) factory() : default(T);
        }

        /// <summary>
        /// The registered service when T is registered; else a new T built with its constructor
        /// parameters filled from the registrations.
        /// </summary>
        public static T Construct<T>()
        {
            return (T) ResolveOrBuild(typeof(T));
        }

        /// <summary>
        /// Like <see cref="Construct{T}()"/> for TImplementation, handed back as TService.
        /// </summary>
        public static TService Construct<TService, TImplementation>()
            where TImplementation : TService
        {
            return (TService) ResolveOrBuild(typeof(TImplementation));
        }

        /// <summary>
        /// Like <see cref="Construct{T}()"/> for the given type, handed back as T.
        /// </summary>
        public static T Construct<T>(Type type)
        {
            return (T) ResolveOrBuild(type);
        }

        /// <summary>
        /// A delegate that builds a new T on every call, with the given value for its constructor
        /// parameter of type TParameter.
        /// </summary>
        public static Func<TParameter, T> ConstructFactory<T, TParameter>()
        {
            return parameter => (T) Build(typeof(T), new Dictionary<Type, object> { { typeof(TParameter), parameter } });
        }

        private static void Register(Type serviceType, Func<object> factory)
        {
            _registrations[serviceType] = factory;
        }

        /// <summary>
        /// The instance is built on the first resolution, under a lock, so it is built once; a
        /// build that throws is tried again on the next resolution.
        /// </summary>
        private static void RegisterLazy(Type serviceType, Func<object> create)
        {
            var padlock = new object();
            object instance = null;
            bool created = false;
            bool building = false;
            Register(serviceType, () =>
            {
                lock (padlock)
                {
                    if (!created)
                    {
                        if (building)
                        {
                            throw new InvalidOperationException("Building " + serviceType.FullName + " needs itself.");
                        }

                        building = true;
                        try
                        {
                            instance = create();
                            created = true;
                        }
                        finally
                        {
                            building = false;
                        }
                    }

                    return instance;
                }
            });
        }

        private static void RegisterAlias(Type serviceType, Type targetType)
        {
            Register(serviceType, () => Resolve(targetType) ?? throw new InvalidOperationException("No service is registered for " + targetType.FullName + ", which " + serviceType.FullName + " maps to."));
        }

        private static void RegisterDecorator(ServiceDecorator decorator)
        {
            _registrations.TryGetValue(decorator.InterfaceType, out Func<object> inner);
            RegisterLazy(decorator.InterfaceType, () =>
            {
                var arguments = new Dictionary<Type, object>();
                if (inner != null)
                {
                    arguments[decorator.InterfaceType] = inner();
                }
                if (decorator.ParameterType != null)
                {
                    arguments[decorator.ParameterType] = decorator.ParameterFunc();
                }
                return Build(decorator.DecoratorImplType, arguments);
            });
        }

        private static object Resolve(Type serviceType)
        {
            return _registrations.TryGetValue(serviceType, out Func<object> factory) ? factory() : null;
        }

        private static object ResolveOrBuild(Type type)
        {
            if (_registrations.TryGetValue(type, out Func<object> factory))
            {
                return factory();
            }

            return Build(type, null);
        }

        private static object Build(Type type, IDictionary<Type, object> arguments)
        {
            TypeInfo typeInfo = type.GetTypeInfo();
            if (typeInfo.IsInterface || typeInfo.IsAbstract)
            {
                throw new InvalidOperationException("No service is registered for " + type.FullName + ", and it cannot be built.");
            }

            ConstructorInfo[] constructors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(c => !c.IsPrivate)
                .OrderByDescending(c => c.GetParameters().Length)
                .ToArray();

            foreach (ConstructorInfo constructor in constructors)
            {
                ParameterInfo[] parameters = constructor.GetParameters();
                if (parameters.All(p => CanSupply(p, arguments)))
                {
                    object[] values = parameters.Select(p => Supply(p, arguments)).ToArray();
                    try
                    {
                        return constructor.Invoke(values);
                    }
                    catch (TargetInvocationException e) when (e.InnerException != null)
                    {
                        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                        throw;
                    }
                }
            }

            if (typeInfo.IsValueType)
            {
                return Activator.CreateInstance(type);
            }

            throw new InvalidOperationException("No constructor of " + type.FullName + " has parameters that can all be supplied: "
                + string.Join("; ", constructors.Select(c => string.Join(", ", c.GetParameters().Where(p => !CanSupply(p, arguments)).Select(p => p.ParameterType.Name)))));
        }

        private static bool CanSupply(ParameterInfo parameter, IDictionary<Type, object> arguments, int depth = 0)
        {
            Type type = parameter.ParameterType;
            if (FindArgument(type, arguments, out _) || _registrations.ContainsKey(type) || parameter.HasDefaultValue)
            {
                return true;
            }

            TypeInfo typeInfo = type.GetTypeInfo();
            return typeInfo.IsClass && !typeInfo.IsAbstract && type != typeof(string) && !typeof(Delegate).IsAssignableFrom(type) && !type.IsArray
                && CanBuild(type, depth);
        }

        /// <summary>
        /// A class that is not registered is built on the spot, so it can be supplied only when one of
        /// its constructors can be filled in turn; else the constructor that needs it is passed over
        /// for the next one. Deep chains are taken as buildable.
        /// </summary>
        private static bool CanBuild(Type type, int depth)
        {
            if (depth >= 8)
            {
                return true;
            }

            return type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(c => !c.IsPrivate)
                .Any(c => c.GetParameters().All(p => CanSupply(p, null, depth + 1)));
        }

        private static object Supply(ParameterInfo parameter, IDictionary<Type, object> arguments)
        {
            Type type = parameter.ParameterType;
            if (FindArgument(type, arguments, out object argument))
            {
                return argument;
            }
            if (_registrations.TryGetValue(type, out Func<object> factory))
            {
                return factory();
            }
            if (parameter.HasDefaultValue)
            {
                return parameter.DefaultValue;
            }

            return Build(type, null);
        }

        private static bool FindArgument(Type type, IDictionary<Type, object> arguments, out object argument)
        {
            argument = null;
            if (arguments == null)
            {
                return false;
            }
            if (arguments.TryGetValue(type, out argument))
            {
                return true;
            }

            foreach (KeyValuePair<Type, object> pair in arguments)
            {
                if (type.IsAssignableFrom(pair.Key))
                {
                    argument = pair.Value;
                    return true;
                }
            }

            return false;
        }
    }
}
