/*
 * Reads and writes an object's type and status as database-value strings through two suggestion
 * fields, and tells which fields are mandatory depending on type and status. Getters return an
 * empty string and setters do nothing unless both fields are usable, and setters also require the
 * object to be in editing mode. For each object type, the set of fields that any type or status
 * can make mandatory is computed once and stored in a dictionary shared through the session-aware
 * cache scope. Value changes in either field are forwarded as TypeStatusChanged, and the field
 * subscriptions are made when the first listener is added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelreRa.Caching;
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;
using SuggestedValue = DorvaLin.Core.Framework.Data.ValueType.ISuggestedValue;

namespace DorvaLin.Core.Framework.Data.Handler.TypeStatus
{
    internal class CoreTypeStatusHandler : CoreDataHandlerBase, ICoreTypeStatusHandler
    {
        /// <summary>
        /// This class is both the per-object-type cache and the type key under which the cache
        /// manager stores it.
        /// </summary>
        public class CoreTypeStatusDependentMandatoryFields:Dictionary<ObjectType,ISet<FieldName>>
        {
            
        }

        private readonly CoreTypeStatusDependentMandatoryFields _mandatoryFields;
        
        private EventHandler _typeStatusChangedEventHandler;

        private ICoreField TypeField => CoreDataObject[FieldNames.GwsType];

        private ICoreField StatusField => CoreDataObject[FieldNames.GwsStatus];

        /// <summary>
        /// Requires the type field to offer suggestions and the status field to have a definition.
        /// </summary>
        public bool Available => TypeField.HasSuggestions && StatusField.Definition != null;

        public string Type
        {
            get => GetValue(TypeField, GetDatabaseValue);
            // The string is matched against the possible types' database values; a value that
            // matches none clears the type.
            set => SetValue(TypeField, value, FindPossibleTypeValueByDatabaseValue);
        }

        public string DatabaseLanguageType
        {
            get => GetValue(TypeField, GetDatabaseLanguageValue);
            set => SetValue(TypeField, value, FindPossibleTypeValueByDatabaseLanguageValue);
        }

        public string Status
        {
            get => GetValue(StatusField, GetDatabaseValue);
            // The status lookup uses the current Type, so set Type first; while Type is empty, any
            // non-empty status assignment clears the status instead.
            set => SetValue(StatusField, value, FindPossibleStatusValueByDatabaseValue);
        }

        /// <summary>
        /// Lists the display values of all possible types, and unlike the getters it does not check
        /// Available.
        /// </summary>
        public IEnumerable<string> Types => GetValues(TypeField);

        public event EventHandler TypeStatusChanged
        {
            add
            {
                if (Available)
                {
                    var typeStatusChangedEventHandler = _typeStatusChangedEventHandler;
                    // Fields are hooked only when there are no listeners yet, so later listeners
                    // do not add extra field subscriptions; when not Available the listener is
                    // stored but the fields are not hooked.
                    if (typeStatusChangedEventHandler == null || !typeStatusChangedEventHandler.GetInvocationList().Any())
                    {
                        TypeField.ValueChanged += OnTypeStatusValueChanged;
                        StatusField.ValueChanged += OnTypeStatusValueChanged;
                    }
                }
                _typeStatusChangedEventHandler += value;
            }
            remove
            {
                // The listener is removed before the check, so removing the last one unhooks both
                // fields.
                _typeStatusChangedEventHandler -= value;
                if (Available)
                {
                    var typeStatusChangedEventHandler = _typeStatusChangedEventHandler;
                    if (typeStatusChangedEventHandler == null || !typeStatusChangedEventHandler.GetInvocationList().Any())
                    {
                        TypeField.ValueChanged -= OnTypeStatusValueChanged;
                        StatusField.ValueChanged -= OnTypeStatusValueChanged;
                    }
                }
            }
        }

        public CoreTypeStatusHandler(ICoreDataObject coreDataObject,ISessionAwareCacheManager sessionAwareCacheManager) : base(coreDataObject)
        {
            // The first handler in a cache scope creates and stores an empty dictionary; later
            // handlers in that scope get the same instance.
            if (!sessionAwareCacheManager.TryGetScoped<CoreTypeStatusHandler, CoreTypeStatusDependentMandatoryFields>(out var mandatoryFields))
            {
                mandatoryFields = new CoreTypeStatusDependentMandatoryFields();
                sessionAwareCacheManager.SetScoped<CoreTypeStatusHandler,CoreTypeStatusDependentMandatoryFields>(mandatoryFields);
            }

            _mandatoryFields = mandatoryFields;
        }

        public bool IsTypeStatusDependentMandatoryField(FieldName field)
        {
            // On the first query for an object type, the full set is built and cached; later
            // queries for that type only do a set lookup.
            if (!_mandatoryFields.TryGetValue(CoreDataObject.ObjectType, out var mandatoryFields))
            {
                mandatoryFields = GetMandatoryFields();
                _mandatoryFields[CoreDataObject.ObjectType] = mandatoryFields;
            }
            return mandatoryFields.Contains(field);
        }

        public bool IsMandatoryFieldForCurrentTypeStatus(FieldName field)
        {
            var typeSuggestedValue = TypeField.GetValue<SuggestedValue>();
            var statusSuggestedValue = StatusField.GetValue<SuggestedValue>();

            // Looks only at the currently selected type and status values, not at all possible
            // ones.
            return ContainsMandatoryField(typeSuggestedValue,field) || ContainsMandatoryField(statusSuggestedValue, field);
        }

        private bool ContainsMandatoryField(SuggestedValue suggestedValue, FieldName field)
        {
            if (suggestedValue == null)
            {
                return false;
            }
            // Selected values that are not SuggestedValueWithMandatoryFields are ignored.
            return suggestedValue.Values.OfType<SuggestedValueWithMandatoryFields>().Any(value => value.HasMandatoryFields && value.MandatoryFields.Contains(field));
        }

        private string GetValue(ICoreField coreField,Func<SuggestedValue,string> getStringValueFunc)
        {
            if (!Available)
            {
                return string.Empty;
            }

            var value = coreField.GetValue<SuggestedValue>();
            // A null suggested value is passed through; both getter functions turn it into an
            // empty string.
            return getStringValueFunc(value);
        }

        private void SetValue(ICoreField coreField,string value, Func<SuggestedValue, string, IPossibleValue> findPossibleValueFunc)
        {
            if (!Available || !CoreDataObject.IsEditingObject)
            {
                return;
            }
            // Like GetValue, this treats a null suggested value as empty and then does nothing.
            var suggestedValue = coreField.GetValue<SuggestedValue>();
            if (suggestedValue == null)
            {
                return;
            }

            // A null or empty string clears the selection rather than being looked up.
            if (string.IsNullOrEmpty(value))
            {
                suggestedValue.Clear();
                return;
            }
            
            var possibleValue = findPossibleValueFunc.Invoke(suggestedValue, value);
            if (possibleValue != null)
            {
                // A match replaces the selection; otherwise the previous selection is cleared
                // rather than kept.
                suggestedValue.Set(possibleValue);
            }
            else
            {
                suggestedValue.Clear();
            }
        }

        private IEnumerable<string> GetValues(ICoreField coreField)
        {
            var suggestedValue = coreField.GetValue<SuggestedValue>();
            return suggestedValue?.PossibleValues.Select(possibleValue => possibleValue.GetDisplayValue<string>()) ?? Enumerable.Empty<string>();
        }

        private string GetDatabaseValue(SuggestedValue suggestedValue)
        {
            if (suggestedValue == null || !suggestedValue.HasValue)
            {
                return string.Empty;
            }

            // When several values are selected, only the first one is returned.
            return suggestedValue.Values.First().GetDatabaseValue<string>();
        }

        private string GetDatabaseLanguageValue(SuggestedValue suggestedValue)
        {
            if (suggestedValue == null || !suggestedValue.HasValue)
            {
                return string.Empty;
            }

            return suggestedValue.Values.First().GetDatabaseLanguageValue<string>();
        }

        private IPossibleValue FindPossibleTypeValueByDatabaseValue(SuggestedValue suggestedValue,string value)
        {
            return suggestedValue.PossibleValues.FindByDatabaseValue(value);
        }

        private IPossibleValue FindPossibleTypeValueByDatabaseLanguageValue(SuggestedValue suggestedValue,string databaseLanguageValue)
        {
            return suggestedValue.PossibleValues.FindByDatabaseLanguageValue(databaseLanguageValue);
        }
        
        private IPossibleValue FindPossibleStatusValueByDatabaseValue(SuggestedValue suggestedValue,string value)
        {
            if (string.IsNullOrEmpty(Type))
            {
                return null;
            }
            // Finds the definition entry for the current Type and compares each of its statuses by
            // database value; with no definition or no suggested types the result is null, so the
            // status is cleared.
            return TypeField.Definition?.SuggestedTypes?.FindByTypeValue(Type).Statuses.FirstOrDefault(possibleValue => ((PossibleValue)possibleValue).DatabaseValueEquals(value));
        }

        private void OnTypeStatusValueChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            _typeStatusChangedEventHandler?.Invoke(this, EventArgs.Empty);
        }

        private ISet<FieldName> GetMandatoryFields()
        {
            // For example, if type T1 makes A mandatory and its status S1 makes B and A mandatory,
            // the set is {A, B}.
            return new HashSet<FieldName>(GetTypeDependentMandatoryFields().Union(GetStatusDependentMandatoryFields()));
        }

        private IEnumerable<FieldName> GetTypeDependentMandatoryFields()
        {
            return TypeField.GetValue<SuggestedValue>()?.PossibleValues.OfType<SuggestedType>().Where(type=>type.HasMandatoryFields).SelectMany(type=>type.MandatoryFields) ?? Enumerable.Empty<FieldName>();
        }

        private IEnumerable<FieldName> GetStatusDependentMandatoryFields()
        {
            // Statuses are listed under each possible type, so they are also read from the type
            // field; types whose Statuses is null are skipped.
            return TypeField.GetValue<SuggestedValue>()?.PossibleValues.OfType<SuggestedType>().Where(type => type.Statuses!=null).SelectMany(type => type.Statuses).Where(status => status.HasMandatoryFields).SelectMany(status => status.MandatoryFields) ?? Enumerable.Empty<FieldName>();
        }
    }
}
