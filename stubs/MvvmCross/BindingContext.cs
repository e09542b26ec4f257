// Replacement of MvvmCross for this project: binding contexts, the fluent binding sets (Bind/For/To/WithConversion/modes/Apply) and the binding that follows a view model's property path.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Converters;
using Cirrious.CrossCore.Core;
using Cirrious.CrossCore.Platform;
using Cirrious.MvvmCross.Binding.Bindings.Target;
using Cirrious.MvvmCross.Binding.Bindings.Target.Construction;

namespace Cirrious.CrossCore.Core
{
    public interface IMvxDataConsumer
    {
        object DataContext { get; set; }
    }
}

namespace Cirrious.MvvmCross.Binding.BindingContext
{

    /// <summary>A binding that follows the data context of the binding context it is registered in.</summary>
    public interface IMvxUpdateableBinding : IDisposable
    {
        object DataContext { set; }
    }

    /// <summary>
    /// This stub's binding context only holds the data context, registers bindings and clears them;
    /// the MvvmCross interface has more members, such as DelayBind, which are absent here.
    /// </summary>
    public interface IMvxBindingContext : IMvxDataConsumer
    {
        event EventHandler DataContextChanged;

        void RegisterBinding(object target, IMvxUpdateableBinding binding);

        void ClearBindings(object target);

        void ClearAllBindings();
    }

    public interface IMvxBindingContextOwner
    {
        IMvxBindingContext BindingContext { get; set; }
    }

    public class MvxBindingContext : IMvxBindingContext
    {
        private readonly List<KeyValuePair<object, IMvxUpdateableBinding>> _bindings = new List<KeyValuePair<object, IMvxUpdateableBinding>>();
        private object _dataContext;

        public MvxBindingContext()
        {
        }

        public MvxBindingContext(object dataContext)
        {
            _dataContext = dataContext;
        }

        public event EventHandler DataContextChanged;

        /// <summary>Setting the data context moves every registered binding onto it.</summary>
        public object DataContext
        {
            get { return _dataContext; }
            set
            {
                _dataContext = value;
                foreach (var binding in _bindings.ToList())
                    binding.Value.DataContext = value;
                DataContextChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public void RegisterBinding(object target, IMvxUpdateableBinding binding)
        {
            _bindings.Add(new KeyValuePair<object, IMvxUpdateableBinding>(target, binding));
            binding.DataContext = _dataContext;
        }

        public void ClearBindings(object target)
        {
            var toClear = _bindings.Where(pair => ReferenceEquals(pair.Key, target)).ToList();
            foreach (var pair in toClear)
            {
                _bindings.Remove(pair);
                pair.Value.Dispose();
            }
        }

        public void ClearAllBindings()
        {
            var toClear = _bindings.ToList();
            _bindings.Clear();
            foreach (var pair in toClear)
                pair.Value.Dispose();
        }
    }

    public static class MvxBindingContextOwnerExtensions
    {
        public static MvxFluentBindingDescriptionSet<TOwner, TSource> CreateBindingSet<TOwner, TSource>(this TOwner owner)
            where TOwner : class, IMvxBindingContextOwner
        {
            return new MvxFluentBindingDescriptionSet<TOwner, TSource>(owner);
        }

        public static MvxFluentBindingDescription<TOwner> CreateBinding<TOwner>(this TOwner owner)
            where TOwner : class, IMvxBindingContextOwner
        {
            return new MvxFluentBindingDescription<TOwner>(owner, owner);
        }

        public static MvxFluentBindingDescription<TTarget> CreateBinding<TTarget>(this IMvxBindingContextOwner owner, TTarget target)
            where TTarget : class
        {
            return new MvxFluentBindingDescription<TTarget>(owner, target);
        }

        public static void ClearAllBindings(this IMvxBindingContextOwner owner)
        {
            owner.BindingContext?.ClearAllBindings();
        }

        public static void ClearBindings(this IMvxBindingContextOwner owner, object target)
        {
            owner.BindingContext?.ClearBindings(target);
        }
    }

    /// <summary>Collects the bindings of one owner against one view model type; Apply creates them all.</summary>
    public class MvxFluentBindingDescriptionSet<TOwner, TSource> where TOwner : class, IMvxBindingContextOwner
    {
        private readonly TOwner _owner;
        private readonly List<MvxFluentBindingDescriptionBase> _descriptions = new List<MvxFluentBindingDescriptionBase>();

        public MvxFluentBindingDescriptionSet(TOwner owner)
        {
            _owner = owner;
        }

        public MvxFluentBindingDescription<TTarget, TSource> Bind<TTarget>(TTarget target) where TTarget : class
        {
            var description = new MvxFluentBindingDescription<TTarget, TSource>(_owner, target);
            _descriptions.Add(description);
            return description;
        }

        public void Apply()
        {
            foreach (var description in _descriptions)
                description.Apply();
            _descriptions.Clear();
        }
    }

    public abstract class MvxFluentBindingDescriptionBase
    {
        private readonly IMvxBindingContextOwner _owner;
        private readonly object _target;

        protected MvxFluentBindingDescriptionBase(IMvxBindingContextOwner owner, object target)
        {
            _owner = owner;
            _target = target;
        }

        internal string[] TargetPath { get; set; }
        internal string[] SourcePath { get; set; } = new string[0];
        internal MvxBindingMode Mode { get; set; } = MvxBindingMode.Default;
        internal string ConverterName { get; set; }
        internal IMvxValueConverter Converter { get; set; }
        internal object ConverterParameter { get; set; }
        internal bool HasFallback { get; set; }
        internal object FallbackValue { get; set; }

        public void Apply()
        {
            var context = _owner.BindingContext;
            if (context == null)
                throw new InvalidOperationException("The binding owner " + _owner.GetType().Name + " has no binding context.");

            var target = _target;
            var targetName = TargetPath?.LastOrDefault();
            if (TargetPath != null && TargetPath.Length > 1)
            {
                foreach (var part in TargetPath.Take(TargetPath.Length - 1))
                {
                    target = target == null ? null : MvxReflection.FindProperty(target.GetType(), part)?.GetValue(target);
                }
            }
            if (target == null)
            {
                MvxBindingTrace.Trace(MvxTraceLevel.Warning, "Binding target for {0} is null; binding skipped", targetName);
                return;
            }

            if (targetName == null)
            {
                Mvx.TryResolve(out IMvxBindingNameRegistry names);
                if (names == null || !names.TryDefaultBindingName(target.GetType(), out targetName))
                {
                    MvxBindingTrace.Trace(MvxTraceLevel.Error, "No default binding name for {0}; binding skipped", target.GetType().Name);
                    return;
                }
            }

            if (!Mvx.TryResolve(out IMvxTargetBindingFactoryRegistry factories))
                factories = new MvxTargetBindingFactoryRegistry();
            if (!factories.TryCreateBinding(target, targetName, out var targetBinding))
            {
                MvxBindingTrace.Trace(MvxTraceLevel.Error, "No target binding for {0} on {1}; binding skipped", targetName, target.GetType().Name);
                return;
            }

            var converter = Converter;
            if (converter == null && ConverterName != null)
            {
                if (Mvx.TryResolve(out IMvxValueConverterRegistry converters))
                    converter = converters.Find(ConverterName);
                if (converter == null)
                    MvxBindingTrace.Trace(MvxTraceLevel.Error, "Value converter {0} not found", ConverterName);
            }

            var binding = new MvxFullBinding(targetBinding, SourcePath, Mode, converter, ConverterParameter, HasFallback, FallbackValue);
            context.RegisterBinding(_target, binding);
        }

        internal static string[] PathOf(LambdaExpression expression)
        {
            var parts = new List<string>();
            var current = expression.Body;
            while (true)
            {
                if (current is UnaryExpression unary && (unary.NodeType == ExpressionType.Convert || unary.NodeType == ExpressionType.ConvertChecked || unary.NodeType == ExpressionType.TypeAs))
                {
                    current = unary.Operand;
                    continue;
                }
                if (current is MemberExpression member)
                {
                    parts.Insert(0, member.Member.Name);
                    if (member.Expression == null)
                        throw new ArgumentException("Static members can't be bound: " + expression);
                    current = member.Expression;
                    continue;
                }
                if (current is MethodCallExpression call && call.Method.Name == "get_Item" && call.Arguments.Count == 1 && call.Object != null)
                {
                    // An indexer with its argument, as in SubOptions[0].IsActive.
                    parts.Insert(0, "[" + Convert.ToString(Expression.Lambda(call.Arguments[0]).Compile().DynamicInvoke(), CultureInfo.InvariantCulture) + "]");
                    current = call.Object;
                    continue;
                }
                if (current is ParameterExpression)
                    return parts.ToArray();
                throw new ArgumentException("Only property paths can be bound: " + expression);
            }
        }
    }

    public class MvxFluentBindingDescription<TTarget, TSource> : MvxFluentBindingDescriptionBase where TTarget : class
    {
        public MvxFluentBindingDescription(IMvxBindingContextOwner owner, TTarget target)
            : base(owner, target)
        {
        }

        public MvxFluentBindingDescription<TTarget, TSource> For(string targetPropertyName)
        {
            TargetPath = new[] { targetPropertyName };
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> For(Expression<Func<TTarget, object>> targetProperty)
        {
            TargetPath = PathOf(targetProperty);
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> To(Expression<Func<TSource, object>> sourceProperty)
        {
            SourcePath = PathOf(sourceProperty);
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> To<TOtherSource>(Expression<Func<TOtherSource, object>> sourceProperty)
        {
            SourcePath = PathOf(sourceProperty);
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> WithConversion(string converterName, object converterParameter = null)
        {
            ConverterName = converterName;
            Converter = null;
            ConverterParameter = converterParameter;
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> WithConversion(IMvxValueConverter converter, object converterParameter = null)
        {
            Converter = converter;
            ConverterName = null;
            ConverterParameter = converterParameter;
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> WithFallback(object fallback)
        {
            HasFallback = true;
            FallbackValue = fallback;
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> OneWay()
        {
            Mode = MvxBindingMode.OneWay;
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> TwoWay()
        {
            Mode = MvxBindingMode.TwoWay;
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> OneTime()
        {
            Mode = MvxBindingMode.OneTime;
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> OneWayToSource()
        {
            Mode = MvxBindingMode.OneWayToSource;
            return this;
        }
    }

    /// <summary>A single binding made outside a set (CreateBinding); its source type comes with To&lt;TSource&gt;.</summary>
    public class MvxFluentBindingDescription<TTarget> : MvxFluentBindingDescription<TTarget, object> where TTarget : class
    {
        public MvxFluentBindingDescription(IMvxBindingContextOwner owner, TTarget target)
            : base(owner, target)
        {
        }
    }

    /// <summary>
    /// Joins one target binding to one source path: source changes (INotifyPropertyChanged along the
    /// whole path) go to the target through the converter; target changes go back for two-way and
    /// one-way-to-source bindings.
    /// </summary>
    internal sealed class MvxFullBinding : IMvxUpdateableBinding
    {
        private readonly IMvxTargetBinding _targetBinding;
        private readonly MvxSourcePathObserver _source;
        private readonly MvxBindingMode _mode;
        private readonly IMvxValueConverter _converter;
        private readonly object _converterParameter;
        private readonly bool _hasFallback;
        private readonly object _fallbackValue;
        private bool _isUpdatingTarget;
        private bool _isUpdatingSource;
        private bool _disposed;

        public MvxFullBinding(IMvxTargetBinding targetBinding, string[] sourcePath, MvxBindingMode mode, IMvxValueConverter converter, object converterParameter, bool hasFallback, object fallbackValue)
        {
            _targetBinding = targetBinding;
            _mode = mode == MvxBindingMode.Default ? targetBinding.DefaultMode : mode;
            if (_mode == MvxBindingMode.Default)
                _mode = MvxBindingMode.OneWay;
            _converter = converter;
            _converterParameter = converterParameter;
            _hasFallback = hasFallback;
            _fallbackValue = fallbackValue;
            _source = new MvxSourcePathObserver(sourcePath);
            if (_mode == MvxBindingMode.OneWay || _mode == MvxBindingMode.TwoWay)
                _source.Changed += OnSourceChanged;
            _targetBinding.SubscribeToEvents();
            if (_mode == MvxBindingMode.TwoWay || _mode == MvxBindingMode.OneWayToSource)
                _targetBinding.ValueChanged += OnTargetValueChanged;
        }

        public object DataContext
        {
            set
            {
                if (_disposed)
                    return;
                _source.SetRoot(value);
                if (_mode != MvxBindingMode.OneWayToSource)
                    UpdateTargetFromSource();
            }
        }

        private void OnSourceChanged(object sender, EventArgs e)
        {
            if (!_isUpdatingSource)
                UpdateTargetFromSource();
        }

        private void UpdateTargetFromSource()
        {
            object value;
            if (_source.TryGetValue(out value))
            {
                if (_converter != null)
                    value = _converter.Convert(value, _targetBinding.TargetType, _converterParameter, CultureInfo.CurrentUICulture);
            }
            else
            {
                value = _hasFallback ? _fallbackValue : null;
            }

            _isUpdatingTarget = true;
            try
            {
                _targetBinding.SetValue(MvxReflection.MakeSafeValue(_targetBinding.TargetType, value));
            }
            catch (Exception exception)
            {
                MvxBindingTrace.Trace(MvxTraceLevel.Error, "Setting the target ({0}) failed: {1}", _targetBinding.GetType().Name, exception);
            }
            finally
            {
                _isUpdatingTarget = false;
            }
        }

        private void OnTargetValueChanged(object sender, MvxTargetChangedEventArgs e)
        {
            if (_isUpdatingTarget || _disposed)
                return;
            var value = e.Value;
            _isUpdatingSource = true;
            try
            {
                if (_converter != null)
                    value = _converter.ConvertBack(value, _source.LeafType ?? typeof(object), _converterParameter, CultureInfo.CurrentUICulture);
                _source.TrySetValue(value);
            }
            catch (Exception exception)
            {
                MvxBindingTrace.Trace(MvxTraceLevel.Error, "Setting the source failed: {0}", exception);
            }
            finally
            {
                _isUpdatingSource = false;
            }
        }

        public void Dispose()
        {
            if (_disposed)
                return;
            _disposed = true;
            _source.Changed -= OnSourceChanged;
            _targetBinding.ValueChanged -= OnTargetValueChanged;
            _source.Dispose();
            _targetBinding.Dispose();
        }
    }

    /// <summary>Reads and writes a property path from a root object and reports any change along it.</summary>
    internal sealed class MvxSourcePathObserver : IDisposable
    {
        private readonly string[] _path;
        private readonly List<INotifyPropertyChanged> _subscribed = new List<INotifyPropertyChanged>();
        private object _root;

        public MvxSourcePathObserver(string[] path)
        {
            _path = path ?? new string[0];
        }

        public event EventHandler Changed;

        public Type LeafType { get; private set; }

        public void SetRoot(object root)
        {
            _root = root;
            Resubscribe();
        }

        // A view model may change on another thread than the one that binds it, so the subscriptions change under a lock.
        private void Resubscribe()
        {
            lock (_subscribed)
            {
                Unsubscribe();
                LeafType = null;
                var current = _root;
                for (var i = 0; i < _path.Length && current != null; i++)
                {
                    if (current is INotifyPropertyChanged notifying)
                    {
                        notifying.PropertyChanged += OnPropertyChanged;
                        _subscribed.Add(notifying);
                    }
                    var property = Find(current, _path[i], out var index);
                    if (property == null)
                        break;
                    if (i == _path.Length - 1)
                    {
                        LeafType = property.PropertyType;
                        break;
                    }
                    current = property.GetValue(current, index);
                }
            }
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var index = _subscribed.IndexOf(sender as INotifyPropertyChanged);
            if (index < 0)
                return;
            if (!string.IsNullOrEmpty(e.PropertyName) && e.PropertyName != _path[index])
                return;
            Resubscribe();
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public bool TryGetValue(out object value)
        {
            value = null;
            var current = _root;
            if (current == null)
                return false;
            foreach (var part in _path)
            {
                if (current == null)
                    return false;
                var property = Find(current, part, out var index);
                if (property == null || !property.CanRead)
                    return false;
                current = property.GetValue(current, index);
            }
            value = current;
            return true;
        }

        public bool TrySetValue(object value)
        {
            if (_path.Length == 0)
                return false;
            var owner = _root;
            object[] index = null;
            for (var i = 0; i < _path.Length - 1 && owner != null; i++)
                owner = Find(owner, _path[i], out index)?.GetValue(owner, index);
            if (owner == null)
                return false;
            var property = Find(owner, _path[_path.Length - 1], out index);
            if (property == null || !property.CanWrite)
                return false;
            property.SetValue(owner, MvxReflection.MakeSafeValue(property.PropertyType, value), index);
            return true;
        }

        // A part "[i]" is the owner's indexer with that argument; any other part is a property.
        private static System.Reflection.PropertyInfo Find(object owner, string part, out object[] index)
        {
            index = null;
            if (!part.StartsWith("["))
                return MvxReflection.FindProperty(owner.GetType(), part);
            var indexer = owner.GetType().GetProperties().FirstOrDefault(property => property.GetIndexParameters().Length == 1);
            if (indexer != null)
                index = new[] { Convert.ChangeType(part.Substring(1, part.Length - 2), indexer.GetIndexParameters()[0].ParameterType, CultureInfo.InvariantCulture) };
            return indexer;
        }

        private void Unsubscribe()
        {
            lock (_subscribed)
            {
                foreach (var notifying in _subscribed)
                    notifying.PropertyChanged -= OnPropertyChanged;
                _subscribed.Clear();
            }
        }

        public void Dispose()
        {
            Unsubscribe();
            _root = null;
        }
    }
}
