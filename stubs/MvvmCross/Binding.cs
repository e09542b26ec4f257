// Replacement of MvvmCross for this project: binding modes, tracing, the target binding base classes, the binding registries and the binding builder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Converters;
using Cirrious.CrossCore.Platform;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Bindings.Target;
using Cirrious.MvvmCross.Binding.Bindings.Target.Construction;

namespace Cirrious.MvvmCross.Binding
{
    public enum MvxBindingMode
    {
        Default,
        TwoWay,
        OneWay,
        OneTime,
        OneWayToSource
    }

    public static class MvxBindingTrace
    {
        public static void Trace(MvxTraceLevel level, string message, params object[] args)
        {
            // Every message is passed on whatever its level, unlike MvvmCross, whose binding trace
            // drops messages below its TraceBindingLevel setting.
            MvxTrace.TaggedTrace(level, "MvxBind", message, args);
        }
    }

    /// <summary>
    /// Fills the three binding registries (target binding factories, default binding names, value
    /// converters) and registers them in the IoC container, where the bindings look them up.
    /// </summary>
    public class MvxBindingBuilder
    {
        /// <summary>
        /// Only these three registries are created and registered here, and nothing else, unlike
        /// MvvmCross, whose builder also registers the binder, the binding description parser and
        /// the source binding factories.
        /// </summary>
        public virtual void DoRegistration()
        {
            var targetFactories = new MvxTargetBindingFactoryRegistry();
            FillTargetFactories(targetFactories);
            Mvx.RegisterSingleton<IMvxTargetBindingFactoryRegistry>(targetFactories);

            var bindingNames = new MvxBindingNameRegistry();
            FillDefaultBindingNames(bindingNames);
            Mvx.RegisterSingleton<IMvxBindingNameRegistry>(bindingNames);

            var converters = new MvxValueConverterRegistry();
            FillValueConverters(converters);
            Mvx.RegisterSingleton<IMvxValueConverterRegistry>(converters);
        }

        protected virtual void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
        }

        protected virtual void FillDefaultBindingNames(IMvxBindingNameRegistry registry)
        {
        }

        protected virtual void FillValueConverters(IMvxValueConverterRegistry registry)
        {
        }
    }

    internal static class MvxReflection
    {
        public static PropertyInfo FindProperty(Type type, string name)
        {
            for (var current = type; current != null; current = current.BaseType)
            {
                var property = current.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (property != null && property.GetIndexParameters().Length == 0)
                    return property;
            }
            foreach (var face in type.GetInterfaces())
            {
                var property = face.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (property != null && property.GetIndexParameters().Length == 0)
                    return property;
            }
            return null;
        }

        public static EventInfo FindEvent(Type type, string name)
        {
            return type.GetEvent(name, BindingFlags.Public | BindingFlags.Instance);
        }

        /// <summary>Brings a value into the given type where a plain conversion does it (numbers, enums, strings, nullables).</summary>
        public static object MakeSafeValue(Type type, object value)
        {
            if (type == null || type == typeof(object))
                return value;
            var underlying = Nullable.GetUnderlyingType(type);
            if (value == null)
                return type.IsValueType && underlying == null ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value))
                return value;
            var effective = underlying ?? type;
            if (effective.IsInstanceOfType(value))
                return value;
            if (effective == typeof(string))
                return value.ToString();
            if (effective.IsEnum)
            {
                if (value is string text)
                    return Enum.Parse(effective, text, true);
                return Enum.ToObject(effective, value);
            }
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(effective))
            {
                if (value is string s && s.Length == 0)
                    return underlying != null ? null : Activator.CreateInstance(effective);
                return System.Convert.ChangeType(value, effective, System.Globalization.CultureInfo.CurrentCulture);
            }
            return value;
        }
    }
}

namespace Cirrious.MvvmCross.Binding.Attributes
{
    /// <summary>A target property so marked is set to null when its binding is cleared.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class MvxSetToNullAfterBindingAttribute : Attribute
    {
    }
}

namespace Cirrious.MvvmCross.Binding.ExtensionMethods
{
    public static class MvxEnumerableExtensions
    {
        public static int Count(this IEnumerable enumerable)
        {
            if (enumerable == null)
                return 0;
            if (enumerable is ICollection collection)
                return collection.Count;
            var count = 0;
            var enumerator = enumerable.GetEnumerator();
            while (enumerator.MoveNext())
                count++;
            return count;
        }

        public static object ElementAt(this IEnumerable enumerable, int position)
        {
            if (enumerable == null)
                return null;
            if (enumerable is IList list)
                return position >= 0 && position < list.Count ? list[position] : null;
            var enumerator = enumerable.GetEnumerator();
            for (var i = 0; i <= position; i++)
            {
                if (!enumerator.MoveNext())
                    return null;
            }
            return position >= 0 ? enumerator.Current : null;
        }

        public static int GetPosition(this IEnumerable enumerable, object item)
        {
            if (enumerable == null)
                return -1;
            if (enumerable is IList list)
                return list.IndexOf(item);
            var position = 0;
            foreach (var candidate in enumerable)
            {
                if (Equals(candidate, item))
                    return position;
                position++;
            }
            return -1;
        }
    }
}

namespace Cirrious.MvvmCross.Binding.BindingContext
{
    public interface IMvxBindingNameRegistry
    {
        void AddOrOverwrite(Type type, string name);

        bool TryDefaultBindingName(Type type, out string name);
    }

    public class MvxBindingNameRegistry : IMvxBindingNameRegistry
    {
        private readonly Dictionary<Type, string> _names = new Dictionary<Type, string>();

        public void AddOrOverwrite(Type type, string name)
        {
            _names[type] = name;
        }

        public bool TryDefaultBindingName(Type type, out string name)
        {
            for (var current = type; current != null; current = current.BaseType)
            {
                if (_names.TryGetValue(current, out name))
                    return true;
            }
            name = null;
            return false;
        }
    }
}

namespace Cirrious.MvvmCross.Binding.Bindings.Target
{
    public class MvxTargetChangedEventArgs : EventArgs
    {
        public MvxTargetChangedEventArgs(object value)
        {
            Value = value;
        }

        public object Value { get; }
    }

    public interface IMvxTargetBinding : IDisposable
    {
        Type TargetType { get; }

        MvxBindingMode DefaultMode { get; }

        void SetValue(object value);

        void SubscribeToEvents();

        event EventHandler<MvxTargetChangedEventArgs> ValueChanged;
    }

    /// <summary>A binding to one property or event of a target; the target is held weakly.</summary>
    public abstract class MvxTargetBinding : IMvxTargetBinding
    {
        private readonly WeakReference _target;

        protected MvxTargetBinding(object target)
        {
            _target = new WeakReference(target);
        }

        protected object Target => _target.Target;

        public abstract Type TargetType { get; }

        public virtual MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        public abstract void SetValue(object value);

        public virtual void SubscribeToEvents()
        {
        }

        public event EventHandler<MvxTargetChangedEventArgs> ValueChanged;

        protected virtual void FireValueChanged(object newValue)
        {
            ValueChanged?.Invoke(this, new MvxTargetChangedEventArgs(newValue));
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing)
        {
        }
    }

    /// <summary>
    /// Sets a plain property of the target. If the target has an event named "&lt;Property&gt;Changed",
    /// that event reports the property's new value back.
    /// </summary>
    public class MvxPropertyInfoTargetBinding : MvxTargetBinding
    {
        private readonly PropertyInfo _targetPropertyInfo;
        private EventInfo _changedEvent;
        private Delegate _changedHandler;
        private bool _isUpdatingTarget;

        public MvxPropertyInfoTargetBinding(object target, PropertyInfo targetPropertyInfo)
            : base(target)
        {
            _targetPropertyInfo = targetPropertyInfo;
        }

        protected PropertyInfo TargetPropertyInfo => _targetPropertyInfo;

        public override Type TargetType => _targetPropertyInfo?.PropertyType ?? typeof(object);

        public override void SetValue(object value)
        {
            var target = Target;
            if (target == null || _targetPropertyInfo == null || !_targetPropertyInfo.CanWrite)
                return;
            var safeValue = MvxReflection.MakeSafeValue(_targetPropertyInfo.PropertyType, value);
            _isUpdatingTarget = true;
            try
            {
                _targetPropertyInfo.SetValue(target, safeValue);
            }
            finally
            {
                _isUpdatingTarget = false;
            }
        }

        protected override void FireValueChanged(object newValue)
        {
            if (_isUpdatingTarget)
                return;
            base.FireValueChanged(newValue);
        }

        public override void SubscribeToEvents()
        {
            var target = Target;
            if (target == null || _targetPropertyInfo == null || _changedHandler != null)
                return;
            var changedEvent = MvxReflection.FindEvent(target.GetType(), _targetPropertyInfo.Name + "Changed");
            if (changedEvent == null)
                return;
            var handlerType = changedEvent.EventHandlerType;
            Delegate handler;
            if (handlerType == typeof(EventHandler))
            {
                handler = new EventHandler((sender, args) => OnTargetPropertyChanged());
            }
            else if (handlerType.IsGenericType && handlerType.GetGenericTypeDefinition() == typeof(EventHandler<>))
            {
                var method = typeof(MvxPropertyInfoTargetBinding).GetMethod(nameof(OnTargetPropertyChangedGeneric), BindingFlags.NonPublic | BindingFlags.Instance)
                    .MakeGenericMethod(handlerType.GetGenericArguments()[0]);
                handler = Delegate.CreateDelegate(handlerType, this, method);
            }
            else
            {
                return;
            }
            changedEvent.AddEventHandler(target, handler);
            _changedEvent = changedEvent;
            _changedHandler = handler;
        }

        private void OnTargetPropertyChangedGeneric<TArgs>(object sender, TArgs args)
        {
            OnTargetPropertyChanged();
        }

        private void OnTargetPropertyChanged()
        {
            var target = Target;
            if (target == null)
                return;
            FireValueChanged(_targetPropertyInfo.GetValue(target));
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                var target = Target;
                if (target != null && _changedHandler != null)
                    _changedEvent.RemoveEventHandler(target, _changedHandler);
                _changedHandler = null;
                if (target != null && _targetPropertyInfo != null && _targetPropertyInfo.CanWrite
                    && _targetPropertyInfo.IsDefined(typeof(Attributes.MvxSetToNullAfterBindingAttribute), true)
                    && !_targetPropertyInfo.PropertyType.IsValueType)
                {
                    _targetPropertyInfo.SetValue(target, null);
                }
            }
            base.Dispose(isDisposing);
        }
    }

    public class MvxPropertyInfoTargetBinding<TView> : MvxPropertyInfoTargetBinding where TView : class
    {
        public MvxPropertyInfoTargetBinding(object target, PropertyInfo targetPropertyInfo)
            : base(target, targetPropertyInfo)
        {
        }

        protected TView View => Target as TView;
    }

    /// <summary>Executes the bound ICommand (when it can execute) each time the target raises the named event.</summary>
    internal sealed class MvxEventCommandTargetBinding : MvxTargetBinding
    {
        private readonly EventInfo _eventInfo;
        private readonly Delegate _handler;
        private ICommand _command;

        public MvxEventCommandTargetBinding(object target, EventInfo eventInfo)
            : base(target)
        {
            _eventInfo = eventInfo;
            var handlerType = eventInfo.EventHandlerType;
            var invoke = handlerType.GetMethod("Invoke");
            var parameters = invoke.GetParameters().Select(p => System.Linq.Expressions.Expression.Parameter(p.ParameterType, p.Name)).ToArray();
            var body = System.Linq.Expressions.Expression.Call(System.Linq.Expressions.Expression.Constant(this), typeof(MvxEventCommandTargetBinding).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance));
            _handler = System.Linq.Expressions.Expression.Lambda(handlerType, body, parameters).Compile();
            eventInfo.AddEventHandler(target, _handler);
        }

        public override Type TargetType => typeof(ICommand);

        public override void SetValue(object value)
        {
            _command = value as ICommand;
        }

        private void OnEvent()
        {
            var command = _command;
            if (command != null && command.CanExecute(null))
                command.Execute(null);
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                var target = Target;
                if (target != null)
                    _eventInfo.RemoveEventHandler(target, _handler);
            }
            base.Dispose(isDisposing);
        }
    }
}

namespace Cirrious.MvvmCross.Binding.Bindings.Target.Construction
{
    public interface IMvxTargetBindingFactoryRegistry
    {
        void RegisterCustomBindingFactory<TView>(string customName, Func<TView, IMvxTargetBinding> creator) where TView : class;

        void RegisterPropertyInfoBindingFactory(Type bindingType, Type targetType, string targetName);

        bool TryCreateBinding(object target, string targetName, out IMvxTargetBinding binding);
    }

    /// <summary>
    /// Picks the target binding for a target and a name: the custom factory registered for the most
    /// derived type of the target, then a registered property-info binding, then a plain property,
    /// then an event that runs a command.
    /// </summary>
    public class MvxTargetBindingFactoryRegistry : IMvxTargetBindingFactoryRegistry
    {
        private readonly Dictionary<(Type, string), Func<object, IMvxTargetBinding>> _customFactories = new Dictionary<(Type, string), Func<object, IMvxTargetBinding>>();
        private readonly Dictionary<(Type, string), Type> _propertyInfoFactories = new Dictionary<(Type, string), Type>();

        public void RegisterCustomBindingFactory<TView>(string customName, Func<TView, IMvxTargetBinding> creator) where TView : class
        {
            _customFactories[(typeof(TView), customName)] = target => creator((TView)target);
        }

        public void RegisterPropertyInfoBindingFactory(Type bindingType, Type targetType, string targetName)
        {
            _propertyInfoFactories[(targetType, targetName)] = bindingType;
        }

        public bool TryCreateBinding(object target, string targetName, out IMvxTargetBinding binding)
        {
            binding = null;
            if (target == null || string.IsNullOrEmpty(targetName))
                return false;
            var targetType = target.GetType();

            foreach (var type in TypeAndBases(targetType))
            {
                if (_customFactories.TryGetValue((type, targetName), out var creator))
                {
                    binding = creator(target);
                    return binding != null;
                }
            }

            var propertyInfo = MvxReflection.FindProperty(targetType, targetName);
            foreach (var type in TypeAndBases(targetType))
            {
                if (_propertyInfoFactories.TryGetValue((type, targetName), out var bindingType))
                {
                    binding = (IMvxTargetBinding)Activator.CreateInstance(bindingType, target, propertyInfo);
                    return true;
                }
            }

            if (propertyInfo != null)
            {
                binding = new MvxPropertyInfoTargetBinding(target, propertyInfo);
                return true;
            }

            var eventInfo = MvxReflection.FindEvent(targetType, targetName);
            if (eventInfo != null)
            {
                binding = new MvxEventCommandTargetBinding(target, eventInfo);
                return true;
            }
            return false;
        }

        private static IEnumerable<Type> TypeAndBases(Type type)
        {
            for (var current = type; current != null; current = current.BaseType)
                yield return current;
            foreach (var face in type.GetInterfaces())
                yield return face;
        }
    }
}
