// Replacement of MvvmCross for this project: the CrossCore IoC container, singleton holder, tracing, value converters, weak collection subscriptions and Android globals.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Reflection;
using Cirrious.CrossCore.Core;
using Cirrious.CrossCore.IoC;

namespace Cirrious.CrossCore
{
    public static class Mvx
    {
        private static IMvxIoCProvider Provider
        {
            get
            {
                var provider = MvxSingleton<IMvxIoCProvider>.Instance;
                if (provider == null)
                    throw new InvalidOperationException("The MvvmCross IoC container is not initialized (MvxSimpleIoCContainer.Initialize).");
                return provider;
            }
        }

        public static void RegisterSingleton<TInterface>(TInterface service) where TInterface : class
        {
            Provider.RegisterSingleton(service);
        }

        public static bool TryResolve<TService>(out TService service) where TService : class
        {
            var provider = MvxSingleton<IMvxIoCProvider>.Instance;
            if (provider == null)
            {
                service = null;
                return false;
            }
            return provider.TryResolve(out service);
        }
    }
}

namespace Cirrious.CrossCore.Core
{
    public abstract class MvxSingleton<TInterface> where TInterface : class
    {
        public static TInterface Instance { get; private set; }

        protected MvxSingleton()
        {
            if (Instance != null)
                throw new InvalidOperationException("A singleton of " + typeof(TInterface).Name + " already exists.");
            Instance = this as TInterface;
        }
    }
}

namespace Cirrious.CrossCore.IoC
{
    /// <summary>
    /// This stub's provider offers only singleton registration and lookup by exact type; the
    /// MvvmCross IMvxIoCProvider also has members such as Resolve, CanResolve, RegisterType and
    /// IoCConstruct, which are absent here, so nothing is built on demand.
    /// </summary>
    public interface IMvxIoCProvider
    {
        void RegisterSingleton<TInterface>(TInterface service) where TInterface : class;

        bool TryResolve<TService>(out TService service) where TService : class;
    }

    /// <summary>Named by the app's linker-include list only; property injection is not used by this project.</summary>
    public class MvxPropertyInjector
    {
    }

    public class MvxSimpleIoCContainer : MvxSingleton<IMvxIoCProvider>, IMvxIoCProvider
    {
        private readonly Dictionary<Type, object> _singletons = new Dictionary<Type, object>();
        private readonly object _lock = new object();

        private MvxSimpleIoCContainer()
        {
        }

        public static IMvxIoCProvider Initialize()
        {
            return Instance ?? new MvxSimpleIoCContainer();
        }

        public void RegisterSingleton<TInterface>(TInterface service) where TInterface : class
        {
            lock (_lock)
                _singletons[typeof(TInterface)] = service;
        }

        public bool TryResolve<TService>(out TService service) where TService : class
        {
            lock (_lock)
            {
                if (_singletons.TryGetValue(typeof(TService), out var found))
                {
                    service = (TService)found;
                    return true;
                }
            }
            service = null;
            return false;
        }
    }
}

namespace Cirrious.CrossCore.Platform
{
    public enum MvxTraceLevel
    {
        Diagnostic,
        Warning,
        Error
    }

    public interface IMvxTrace
    {
        void Trace(MvxTraceLevel level, string tag, Func<string> message);

        void Trace(MvxTraceLevel level, string tag, string message);

        void Trace(MvxTraceLevel level, string tag, string message, params object[] args);
    }

    /// <summary>
    /// Only Initialize and TaggedTrace exist in this stub; the MvvmCross MvxTrace also offers
    /// untagged Trace, Warning and Error helpers.
    /// </summary>
    public static class MvxTrace
    {
        private static IMvxTrace _realTrace;

        /// <summary>Picks up the IMvxTrace registered in the IoC container; without one, traces go nowhere.</summary>
        public static void Initialize()
        {
            Mvx.TryResolve(out _realTrace);
        }

        public static void TaggedTrace(MvxTraceLevel level, string tag, string message, params object[] args)
        {
            var trace = _realTrace;
            if (trace == null)
                return;
            if (args == null || args.Length == 0)
                trace.Trace(level, tag, message);
            else
                trace.Trace(level, tag, message, args);
        }
    }
}

namespace Cirrious.CrossCore.Converters
{
    public interface IMvxValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public interface IMvxValueConverterRegistry
    {
        void AddOrOverwrite(string name, IMvxValueConverter converter);

        IMvxValueConverter Find(string name);
    }

    public class MvxValueConverterRegistry : IMvxValueConverterRegistry
    {
        private readonly Dictionary<string, IMvxValueConverter> _converters = new Dictionary<string, IMvxValueConverter>();

        public void AddOrOverwrite(string name, IMvxValueConverter converter)
        {
            _converters[name] = converter;
        }

        public IMvxValueConverter Find(string name)
        {
            if (name == null)
                return null;
            _converters.TryGetValue(name, out var converter);
            return converter;
        }
    }
}

namespace Cirrious.CrossCore.WeakSubscription
{
    public static class MvxWeakSubscriptionExtensionMethods
    {
        /// <summary>
        /// Subscribes to CollectionChanged while holding the handler's owner weakly: once the owner is
        /// collected, the subscription removes itself. Disposing the result unsubscribes.
        /// </summary>
        public static IDisposable WeakSubscribe(this INotifyCollectionChanged source, EventHandler<NotifyCollectionChangedEventArgs> eventHandler)
        {
            return new MvxNotifyCollectionChangedEventSubscription(source, eventHandler);
        }
    }

    public sealed class MvxNotifyCollectionChangedEventSubscription : IDisposable
    {
        private readonly WeakReference _source;
        private readonly WeakReference _target;
        private readonly MethodInfo _method;
        private readonly EventHandler<NotifyCollectionChangedEventArgs> _staticHandler;
        private bool _subscribed;

        public MvxNotifyCollectionChangedEventSubscription(INotifyCollectionChanged source, EventHandler<NotifyCollectionChangedEventArgs> eventHandler)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));
            if (eventHandler == null)
                throw new ArgumentNullException(nameof(eventHandler));
            _source = new WeakReference(source);
            if (eventHandler.Target == null)
                _staticHandler = eventHandler;
            else
                _target = new WeakReference(eventHandler.Target);
            _method = eventHandler.Method;
            source.CollectionChanged += OnSourceEvent;
            _subscribed = true;
        }

        private void OnSourceEvent(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_staticHandler != null)
            {
                _staticHandler(sender, e);
                return;
            }
            var target = _target.Target;
            if (target == null)
            {
                Dispose();
                return;
            }
            _method.Invoke(target, new[] { sender, e });
        }

        public void Dispose()
        {
            if (!_subscribed)
                return;
            _subscribed = false;
            if (_source.Target is INotifyCollectionChanged source)
                source.CollectionChanged -= OnSourceEvent;
        }
    }
}

namespace Cirrious.CrossCore.Droid
{
    public interface IMvxAndroidGlobals
    {
        string ExecutableNamespace { get; }

        Assembly ExecutableAssembly { get; }

        global::Android.Content.Context ApplicationContext { get; }
    }
}
