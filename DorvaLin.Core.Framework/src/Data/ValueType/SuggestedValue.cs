/*
 * Base for field values picked from a suggestion provider, holding the field and its provider.
 * Create chooses the concrete subclass, and subclasses supply GetValues and SetMultiple.
 * Cardinality, suggestions and lookups go to the provider again on each access. Provider
 * exceptions are logged and replaced by fallbacks such as cardinality One or an empty collection,
 * so these members do not rethrow them. Equality, hashing and ToString all follow the value
 * currently stored on the field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelreRa.Logging;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Common.Events;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Suggestion.Provider;

namespace DorvaLin.Core.Framework.Data.ValueType
{
    internal abstract class SuggestedValue : ISuggestedValue
    {
        private static readonly ILogger Logger = LogManager.Get("SuggestedValue");

        private readonly ICoreField _coreField;
        
        private EventForwarder _possibleValuesChangedEventForwarder;
        private ISuggestionProvider SuggestionProvider { get; }

        private object EmptyValue => _coreField.Definition.GetDefaultFieldValue(false);
        protected object CurrentObjectValue => GetCurrentObjectValue();

        /// <summary>
        /// An override provider takes precedence over the field's own. Only StringTreeSuggest
        /// fields ask for cardinality up front: multiple-selection cardinality gives
        /// MultiStringSuggestedValue, anything else gives SingleStringSuggestedValue. If that call
        /// throws, no value object is created. Every other field type gets SingleSuggestedValue.
        /// </summary>
        internal static ISuggestedValue Create(ICoreField coreField, ISuggestionProvider suggestionProviderOverride = null)
        {
            var suggestionProvider = suggestionProviderOverride ?? coreField.SuggestionProvider;

            if (suggestionProvider == null)
            {
                return null;
            }

            if (coreField.Definition.FieldType == FieldType.StringTreeSuggest)
            {
                PossibleValueCardinality cardinality;
                try
                {
                    cardinality = suggestionProvider.GetCardinality(coreField.CoreDataObject.WrappedDataObject, coreField.Definition,
                                                                    coreField.DependentFields);
                }
                catch (Exception ex)
                {
                    Logger.Error($"Failed getting cardinality for field {coreField.FieldName}.", ex);
                    return null;
                }
                if (cardinality.CanSelectMultiplePossibleValues())
                {
                    return new MultiStringSuggestedValue(coreField, suggestionProvider);
                }

                return new SingleStringSuggestedValue(coreField, suggestionProvider);
            }

            return new SingleSuggestedValue(coreField, suggestionProvider);
        }

        internal SuggestedValue(ICoreField coreField, ISuggestionProvider suggestionProvider)
        {
            _coreField = coreField;
            SuggestionProvider = suggestionProvider;
        }

        public void Set(IPossibleValue value)
        {
            SetFieldValue(value.GetDatabaseValue<object>());
        }

        public PossibleValueCardinality Cardinality => GetCardinality();

        /// <summary>
        /// Falling back to One makes CanClear and CanSetMultiple follow whatever One allows when
        /// the provider fails.
        /// </summary>
        private PossibleValueCardinality GetCardinality()
        {
            try
            {
                return SuggestionProvider.GetCardinality(_coreField.CoreDataObject.WrappedDataObject, _coreField.Definition,
                                                         _coreField.DependentFields);
            }
            catch (Exception ex)
            {
                Logger.Error($"Failed getting cardinality for field {_coreField.FieldName}.", ex);
                return PossibleValueCardinality.One;
            }
        }

        public IPossibleValueCollection PossibleValues => GetSuggestions();

        private IPossibleValueCollection GetSuggestions()
        {
            try
            {
                return SuggestionProvider.GetSuggestions(_coreField.CoreDataObject.WrappedDataObject, _coreField.Definition,
                                                         _coreField.DependentFields);
            }
            catch (Exception ex)
            {
                Logger.Error($"Failed getting suggestions for field {_coreField.FieldName}.", ex);
                return LorleRix.DomainEntity.Schema.SelectionValueListFieldType.PossibleValues.Empty;
            }
        }
        
        /// <summary>
        /// The input is enumerated once into an array. No values means Clear, and one value goes
        /// through the single-value Set. Several values are written only when the cardinality
        /// allows multiple selection. For example, three values under cardinality One change
        /// nothing.
        /// </summary>
        public void Set(IEnumerable<IPossibleValue> values)
        {
            var valueArray = values.ToArray();
            if (!valueArray.Any())
            {
                Clear();
                return;
            }
            if (valueArray.Length == 1)
            {
                Set(valueArray[0]);
                return;
            }
            if (CanSetMultiple)
            {
                SetMultiple(valueArray);
            }
        }

        /// <summary>
        /// The empty value is the definition's default field value. Nothing is written when the
        /// cardinality does not allow an empty field.
        /// </summary>
        public void Clear()
        {
            if (CanClear)
            {
                _coreField.SetValue<object>(EmptyValue);
            }
        }

        /// <summary>
        /// The raw stored value is copied through the target field's own handler, without being
        /// mapped to a possible value.
        /// </summary>
        public void CopyTo(IFieldHandlerField targetField)
        {
            targetField.Handler.SetValue<object>(targetField, CurrentObjectValue);
        }

        private object GetCurrentObjectValue()
        {
            return _coreField.GetValue<object>();
        }

        protected abstract IEnumerable<IPossibleValue> GetValues();

        protected abstract void SetMultiple(IEnumerable<IPossibleValue> values);



        /// <summary>
        /// The forwarder is created on the first subscription and forwards the provider's Changed
        /// event. Removing a handler before any has been added does nothing.
        /// </summary>
        public event EventHandler PossibleValuesChanged
        {
            add
            {
                if (_possibleValuesChangedEventForwarder == null)
                {
                    _possibleValuesChangedEventForwarder = new EventForwarder(this, SuggestionProvider,
                                                                              nameof(SuggestionProvider.Changed));
                }
                _possibleValuesChangedEventForwarder.Add(value);
            }
            remove { _possibleValuesChangedEventForwarder?.Remove(value); }
        }

        /// <summary>
        /// Each of these checks calls the provider's cardinality again, so the result can change
        /// with dependent fields.
        /// </summary>
        public bool CanClear => Cardinality.CanBeEmpty();

        public bool CanSetMultiple => Cardinality.CanSelectMultiplePossibleValues();

        public bool CanSetCustomPossibleValue => SuggestionProvider.CustomValueAllowed;

        /// <summary>
        /// This runs the subclass's GetValues in full each time it is read.
        /// </summary>
        public bool HasValue => Values.Any();

        public IEnumerable<IPossibleValue> Values => GetValues();

        protected void SetFieldValue(object objectValue)
        {
            _coreField.SetValue<object>(objectValue);
        }

        /// <summary>
        /// An internal provider is asked directly by database value. Any other provider is handled
        /// by scanning the full suggestion list for an equal database value. A value that matches
        /// nothing, is not null and differs from the empty value becomes a custom value. For
        /// example, a stored "X" missing from the suggestions is still shown, while null or the
        /// empty value returns null.
        /// </summary>
        protected IPossibleValue GetPossibleValueForDatabaseValue(object databaseValue)
        {
            IPossibleValue value;
            var internalProvider = SuggestionProvider as IInternalSuggestionProvider;
            if (internalProvider != null)
            {
                try
                {
                    value = internalProvider.GetSuggestionByDatabaseValue(_coreField.CoreDataObject.WrappedDataObject,
                                                                          _coreField.Definition, _coreField.DependentFields,
                                                                          databaseValue);
                }
                catch (Exception ex)
                {
                    Logger.Error($"Failed getting suggestion for field {_coreField.FieldName} and value {databaseValue}", ex);
                    value = null;
                }
            }
            else
            {
                value = PossibleValues.FirstOrDefault(v => v.DatabaseValueEquals(databaseValue));
            }
            if (value == null && databaseValue != null && !Equals(databaseValue, EmptyValue))
            {
                return CreateCustomValue(databaseValue);
            }
            return value;
        }

        /// <summary>
        /// If the provider throws, a custom value is built from the database value alone, with null
        /// as its second argument.
        /// </summary>
        private IPossibleValue CreateCustomValue(object databaseValue)
        {
            try
            {
                return SuggestionProvider.CreateCustomValue(databaseValue);
            }
            catch (Exception ex)
            {
                Logger.Error($"Failed creating custom value for field {_coreField.FieldName}.", ex);
                return PossibleValue.CreateCustom(databaseValue, null);
            }
        }

        /// <summary>
        /// A null stored value yields an empty string.
        /// </summary>
        public override string ToString()
        {
            return GetCurrentObjectValue()?.ToString() ?? string.Empty;
        }

        /// <summary>
        /// Only the stored field values are compared, so two instances over different fields are
        /// equal when their values are equal.
        /// </summary>
        public bool Equals(ISuggestedValue other)
        {
            var otherValue = other as SuggestedValue;
            return otherValue != null && Equals(CurrentObjectValue, otherValue.CurrentObjectValue);
        }

        /// <summary>
        /// Unlike the interface overload, this also requires both objects to have the same runtime
        /// type.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((ISuggestedValue) obj);
        }

        /// <summary>
        /// The hash follows the current field value, so it changes whenever the field is set.
        /// </summary>
        public override int GetHashCode()
        {
            return CurrentObjectValue?.GetHashCode() ?? 0;
        }
    }
}
