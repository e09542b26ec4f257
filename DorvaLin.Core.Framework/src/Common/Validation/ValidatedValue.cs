/*
 * Holds a value that changes through validation or direct assignment, and can mirror it into a
 * property of another object. ValidateAndSet runs the subclass's Validate and stores the result
 * unless it is Rejected. The Value setter skips equal values, writes the registered property, then
 * raises ValueChanged through the overridable OnValueChanged.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace DorvaLin.Core.Framework.Common.Validation
{
    public abstract class ValidatedValue<TValue, TInputValue> : IValidatedValue<TInputValue>
        where TValue : IEquatable<TValue>
    {
        public event EventHandler ValueChanged;

        private object _propertySource;
        private PropertyInfo _propertyInfo;
        private TValue _value;

        protected abstract ValueValidationResult Validate(TInputValue inputValue, out TValue validatedValue);

        public abstract TInputValue ToInputValue();

        /// <summary>
        /// Only a direct property access such as x =&gt; x.Name is accepted; a field or other
        /// expression throws ArgumentException after the source is stored, leaving mirroring off.
        /// </summary>
        public void RegisterValueProperty<TSource>(
            TSource source, Expression<Func<TSource, TValue>> propertyExpression)
        {
            _propertySource = source;
            _propertyInfo = null;
            var memberExpression = propertyExpression.Body as MemberExpression;
            _propertyInfo = memberExpression?.Member as PropertyInfo;
            if (_propertyInfo == null)
            {
                throw new ArgumentException("Invalid property specified.");
            }
        }

        public TValue Value
        {
            get => _value;
            set
            {
                // Equality goes through IEquatable, so assigning an equal value writes no property
                // and raises no event.
                if ((_value == null && value == null) || (_value != null && _value.Equals(value)))
                {
                    return;
                }
                _value = value;
                if (_propertyInfo != null && _propertySource != null)
                {
                    _propertyInfo.SetValue(_propertySource, _value);
                }
                OnValueChanged();
            }
        }

        protected ValidatedValue(TValue initialValue)
        {
            // Goes through the setter before any property can be registered, so nothing is
            // mirrored; OnValueChanged still runs unless the value equals the type's default.
            Value = initialValue;
        }

        public ValueValidationResult ValidateAndSet(TInputValue inputValue)
        {
            var result = Validate(inputValue, out var val);
            // Any result other than Rejected stores the value Validate produced.
            if (result != ValueValidationResult.Rejected)
            {
                Value = val;
            }

            return result;
        }

        protected virtual void OnValueChanged()
        {
            TriggerValueChanged();
        }

        private void TriggerValueChanged()
        {
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
