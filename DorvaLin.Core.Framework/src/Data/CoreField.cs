/*
 * Represents one named field of a core data object and routes nearly all work to collaborators:
 * the field handler supplies values, rights and lock state, and the formatter service builds
 * display text. Writes and handler notifications pass through the change coordinator, which calls
 * back RaiseChangeEvent to fire ValueChanged and, while the owner is editing,
 * ValidationStateChanged. The constructor subscribes to nothing; Initialize must run afterwards to
 * hook dependent fields, permissions and handler change notifications. Static reflection helpers
 * let callers read and write values by runtime Type. Handler exceptions are caught and logged, and
 * reads then fall back to default results.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using VelreRa.Logging;
using VelreRa.Util;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Common.Events;
using DorvaLin.Core.Framework.Common.Validation.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Formatting;
using DorvaLin.Core.Framework.Data.Suggestion.Provider;
using DorvaLin.Core.Framework.Data.Validation;
using DorvaLin.Core.Framework.Data.ValueType;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data
{
    internal class CoreField : IInitializingCoreField, ICoreField, IFieldHandlerField, ICoreDataChangeEventOwner<ValueChangedEventArgs>
    {
        /// <summary>
        /// A single logger shared by every instance.
        /// </summary>
        private static readonly ILogger Logger = LogManager.Get("CoreField");

        private readonly IValueFormatterService _valueFormatterService;
        private readonly ICoreDataObject _coreDataObject;
        private readonly IFieldHandler _fieldHandler;
        private readonly ICoreDataChangeCoordinator _coreDataChangeCoordinator;
        private readonly ICoreDataValidator _coreDataValidator;

        /// <summary>
        /// Created lazily by RegisterDependentField, so it stays null, and DependentFields returns
        /// null, when neither the handler nor the suggestion provider declares field dependencies.
        /// </summary>
        private DependentFields _dependentFields;
        
        /// <summary>
        /// Generic method definitions taken from ICoreField, filled on first use by GetObjectValue
        /// and SetObjectValue and shared by all instances.
        /// </summary>
        private static MethodInfo _getValueMethodInfo;
        private static MethodInfo _setValueMethodInfo;
        /// <summary>
        /// Set only in RegisterToValueChanges when the handler implements IDependentFieldHandler,
        /// and read by the dependency callbacks.
        /// </summary>
        private IDependentFieldHandler _dependentFieldHandler;
        /// <summary>
        /// Pinned by the constructor when the handler has an input state override; otherwise it
        /// holds the enum default until InputState is assigned.
        /// </summary>
        private FieldInputState _inputState;
        /// <summary>
        /// Created on the first ValidationStateChanged subscription and null before that.
        /// </summary>
        private EventCoordinator _validationStateChangedEventCoordinator;

        public FieldName FieldName { get; }

        /// <summary>
        /// Recomputed on every read, so it follows later definition changes and link values.
        /// </summary>
        public string Caption => GetCaption();

        public IFieldDefinition Definition { get; private set; }

        public ICoreDataObject CoreDataObject => _coreDataObject;

        public IDependentFields DependentFields => _dependentFields;

        /// <summary>
        /// On first access, Definition is replaced by a MutableFieldDefinition that wraps the
        /// current definition. An internal suggestion provider is then pointed at the new object so
        /// it sees later edits. Later accesses return that same instance unchanged.
        /// </summary>
        public MutableFieldDefinition MutableDefinition
        {
            get
            {
                if (!(Definition is MutableFieldDefinition))
                {
                    Definition = new MutableFieldDefinition(Definition as FieldDefinition, this);
                    if (SuggestionProvider is IInternalSuggestionProvider internalSuggestionProvider)
                    {
                        internalSuggestionProvider.UpdateMutableFieldDefinition(Definition);
                    }
                }

                return (MutableFieldDefinition) Definition;
            }
        }

        /// <summary>
        /// Only stores collaborators and the optional input state override; event subscriptions are
        /// left to Initialize.
        /// </summary>
        internal CoreField(IValueFormatterService valueFormatterService, ICoreDataObject coreDataObject, FieldName fieldName, IFieldDefinition fieldDefinition,
            IFieldHandler fieldHandler, ISuggestionProvider suggestionProvider,
            ICoreDataChangeCoordinator coreDataChangeCoordinator,
            ICoreDataValidator coreDataValidator)
        {
            _valueFormatterService = valueFormatterService;
            _coreDataObject = coreDataObject;

            FieldName = fieldName;
            Definition = fieldDefinition;

            SuggestionProvider = suggestionProvider;

            _fieldHandler = fieldHandler;

            _coreDataChangeCoordinator = coreDataChangeCoordinator;
            _coreDataValidator = coreDataValidator;

            // A handler override fixes the input state for the field's whole lifetime, and the
            // InputState setter then ignores assignments.
            if (fieldHandler.InputStateOverride != null)
            {
                _inputState = fieldHandler.InputStateOverride.Value;
            }
        }

        /// <summary>
        /// Performs every subscription that the constructor leaves out; until it runs, changes to
        /// dependencies reach neither the handler nor the suggestion provider.
        /// </summary>
        public void Initialize()
        {
            RegisterToValueChanges();
        }

        /// <summary>
        /// Precedence: for Link fields the external link caption comes first, then the definition's
        /// DisplayName, then the field name. Example: a Link field with no Caption or BackingField,
        /// whose CaptionFromField names a field with DisplayName "Owner name", gets "Owner name".
        /// </summary>
        private string GetCaption()
        {
            string caption = null;

            if (Definition.FieldType == FieldType.Link)
            {
                caption = GetExternalLinkCaption();
            }

            if (string.IsNullOrEmpty(caption))
            {
                caption = Definition.DisplayName;
            }

            // An empty DisplayName is returned as it is, because only null falls through to the
            // field name here.
            return caption ?? FieldName;
        }

        /// <summary>
        /// Tries four sources in order and keeps the first non-empty one: the definition's own
        /// Caption, the backing field's DisplayName, the caption-from field's DisplayName, and the
        /// link value's LinkDefinition DisplayName. The result can still be null or empty.
        /// </summary>
        private string GetExternalLinkCaption()
        {
            string caption = null;

            if (!string.IsNullOrEmpty(Definition?.Caption))
            {
                caption = Definition?.Caption;
            }

            if (string.IsNullOrEmpty(caption))
            {
                if (!string.IsNullOrEmpty(Definition?.BackingField))
                {
                    // The indexer resolves the sibling field on the same data object.
                    caption = _coreDataObject[Definition.BackingField].Definition?.DisplayName;
                }
            }

            if (string.IsNullOrEmpty(caption))
            {
                if (!string.IsNullOrEmpty(Definition?.CaptionFromField))
                {
                    caption = _coreDataObject[Definition.CaptionFromField].Definition?.DisplayName;
                }
            }

            if (string.IsNullOrEmpty(caption))
            {
                // Reads through GetValue, so a complex link value or the handler's value is used,
                // and a failing handler yields null here.
                caption = GetValue<ILinkValue>()?.LinkDefinition?.DisplayName;
            }

            return caption;
        }

        /// <summary>
        /// Formatted again on every read with the default options.
        /// </summary>
        public string DisplayValue => _valueFormatterService.Format(this, _coreDataObject);

        public string GetDisplayValue(ValueFormatOptions valueFormatOptions)
        {
            return _valueFormatterService.Format(this, _coreDataObject, options: valueFormatOptions);
        }

        /// <summary>
        /// Formats against the supplied definition instead of the field's own one.
        /// </summary>
        public string GetDisplayValue(IFieldDefinition fieldDefinition,
            ValueFormatOptions valueFormatOptions = ValueFormatOptions.Default)
        {
            return _valueFormatterService.Format(this, _coreDataObject, fieldDefinition, valueFormatOptions);
        }

        public FieldRight Right => GetRight();

        public bool Locked => GetLocked();

        /// <summary>
        /// Any handler exception yields NoRight. A right greater than Read is reduced to Read while
        /// the field is locked; a failing lock check counts as unlocked, so it never reduces the
        /// right.
        /// </summary>
        private FieldRight GetRight()
        {
            FieldRight right;
            try
            {
                right = _fieldHandler.GetRight(this);
            }
            catch (Exception e)
            {
                Logger.Error("Failed getting field right.", e);
                return FieldRight.NoRight;
            }

            // Relies on FieldRight values being ordered, with Read below the writable rights.
            if (right > FieldRight.Read && Locked)
            {
                return FieldRight.Read;
            }

            return right;
        }

        private bool GetLocked()
        {
            try
            {
                return _fieldHandler.IsLocked(this);
            }
            catch (Exception e)
            {
                Logger.Error("Failed getting field lock state.", e);
                return false;
            }
        }

        public bool HasSuggestions => SuggestionProvider != null;

        public ISuggestionProvider SuggestionProvider { get; }

        /// <summary>
        /// Uses the provider passed in, not the field's own; passing null returns null.
        /// </summary>
        public ISuggestedValue CreateCustomSuggestedValue(ISuggestionProvider suggestionProvider)
        {
            return suggestionProvider != null
                ? SuggestedValue.Create(this, suggestionProvider)
                : null;
        }

        public T GetValue<T>()
        {
            // The complex-value path applies when T is a complex value type (ITextValue, ...).
            // If creation fails, the handler is asked instead.
            if (TypeAssignabilityChecker.GetTypeAssignability(typeof(IComplexValue), typeof(T)) == TypeAssignability.Assignable
                && _coreDataObject.ComplexValues.TryCreateComplexValue<T>(this, out IComplexValue complexValueInstance))
            {
                // Successful creation returns the complex value without asking the handler at all.
                return (T) complexValueInstance;
            }

            try
            {
                return _fieldHandler.GetValue<T>(this);
            }
            catch (Exception e)
            {
                // The error is logged and default(T) is returned, for example null for reference
                // types or 0 for int.
                Logger.Error($"Failed getting value for field {FieldName}.", e);
                return default(T);
            }
        }

        /// <summary>
        /// Complex values copy themselves into the field and raise a change without an old value,
        /// outside any coordinator scope. Other values are written inside a single-value-change
        /// scope in cached mode. A handler exception is logged and not rethrown, and because the
        /// trigger follows the write, no change event is raised in that case.
        /// </summary>
        public void SetValue<T>(T value)
        {
            if (value is IComplexValue complexValue)
            {
                complexValue.CopyTo(this);
                TriggerValueChangedWithoutOldValue();
                return;
            }

            // The using block disposes the scope even when the handler throws.
            using (_coreDataChangeCoordinator.WithSingleValueChange(this, true))
            {
                try
                {
                    if (_fieldHandler is IDatabaseFieldHandler)
                    {
                        // Read before the write, because afterwards the handler would return the
                        // new value.
                        var oldObjectValue = GetValue<object>();

                        _fieldHandler.SetValue(this, value);

                        TriggerValueChangedWithOldValue(oldObjectValue);
                    }
                    else
                    {
                        _fieldHandler.SetValue(this, value);
                        TriggerValueChangedWithoutOldValue();
                    }
                }
                catch (Exception e)
                {
                    Logger.Error("Failed setting field value.", e);
                }
            }
        }

        /// <summary>
        /// Calls GetValue&lt;T&gt; through reflection. For primitive types it reads as
        /// Nullable&lt;T&gt;, so a missing value returns null and is replaced by the type's default
        /// instance. Example: an int field with no value makes GetValue&lt;int?&gt; return null,
        /// and Activator gives 0.
        /// </summary>
        internal static object GetObjectValue(ICoreField coreField, Type fieldValueType)
        {
            if (_getValueMethodInfo == null)
            {
                _getValueMethodInfo = FindCoreFieldMethod("GetValue");
            }

            if (fieldValueType.GetTypeInfo().IsPrimitive)
            {
                var nullableType = typeof(Nullable<>).MakeGenericType(fieldValueType);
                return _getValueMethodInfo.MakeGenericMethod(nullableType).Invoke(coreField, null) ??
                       Activator.CreateInstance(fieldValueType);
            }

            return _getValueMethodInfo.MakeGenericMethod(fieldValueType).Invoke(coreField, null);
        }

        /// <summary>
        /// For primitive types SetValue&lt;T?&gt; is invoked instead, so a null value can be
        /// passed. Example: a bool field set to null calls SetValue&lt;bool?&gt;(null).
        /// </summary>
        internal static void SetObjectValue(ICoreField coreField, Type fieldValueType, object value)
        {
            if (_setValueMethodInfo == null)
            {
                _setValueMethodInfo = FindCoreFieldMethod("SetValue");
            }

            if (fieldValueType.GetTypeInfo().IsPrimitive)
            {
                fieldValueType = typeof(Nullable<>).MakeGenericType(fieldValueType);
            }

            _setValueMethodInfo.MakeGenericMethod(fieldValueType).Invoke(coreField, new[] { value });
        }

        /// <summary>
        /// Looks up only methods declared directly on ICoreField; the result is a generic
        /// definition that callers close with MakeGenericMethod.
        /// </summary>
        private static MethodInfo FindCoreFieldMethod(string methodName)
        {
            return typeof(ICoreField).GetTypeInfo().GetDeclaredMethod(methodName);
        }

        /// <summary>
        /// Raised only from RaiseChangeEvent, which the change coordinator calls.
        /// </summary>
        public event ValueChangedEventHandler ValueChanged;

        public ICoreDataChangeEventOwner<ValueChangedEventArgs> ValueChangeEventOwner => this;

        /// <summary>
        /// Hooks three sources: the handler's declared field and permission dependencies, the
        /// handler's own Changed event, and the suggestion provider's dependencies.
        /// </summary>
        private void RegisterToValueChanges()
        {
            if (_fieldHandler is IDependentFieldHandler dependentFieldHandler)
            {
                _dependentFieldHandler = dependentFieldHandler;
                RegisterToDependentFields(dependentFieldHandler.Dependencies.FieldNames, FieldHandlerDependentFieldValueChanged);
                if (dependentFieldHandler.Dependencies.Permissions)
                {
                    RegisterToDependentPermissions(FieldHandlerDependentPermissionsChanged);
                }
            }
            
            if (_fieldHandler is IChangeNotifyingFieldHandler changeNotifyingFieldHandler)
            {
                changeNotifyingFieldHandler.Changed += OnFieldHandlerChanged;
            }
            
            if (SuggestionProvider != null)
            {
                RegisterToDependentFields(SuggestionProvider.Dependencies.FieldNames, SuggestionProviderDependentFieldValueChanged);
                if (SuggestionProvider.Dependencies.Permissions)
                {
                    RegisterToDependentPermissions(SuggestionProviderDependentPermissionsChanged);
                }
            }
        }

        private void RegisterToDependentFields(IEnumerable<FieldName> dependentFieldNames,
            ValueChangedEventHandler eventHandler)
        {
            foreach (var dependentFieldName in dependentFieldNames)
            {
                RegisterDependentField(dependentFieldName, eventHandler);
            }
        }

        /// <summary>
        /// Subscribes on every call but records each field name only once. A field named by both
        /// the handler and the suggestion provider therefore gets two subscriptions and one entry.
        /// </summary>
        private void RegisterDependentField(FieldName dependentFieldName, ValueChangedEventHandler eventHandler)
        {
            if (_dependentFields == null)
            {
                _dependentFields = new DependentFields();
            }

            // The dependency is looked up by name on the same data object.
            var dependentField = _coreDataObject[dependentFieldName];
            dependentField.ValueChanged += eventHandler;
            if (!_dependentFields.ContainsField(dependentFieldName))
            {
                _dependentFields.AddField(dependentField);
            }
        }

        private void RegisterToDependentPermissions(EventHandler eventHandler)
        {
            _coreDataObject.Permissions.Changed += eventHandler;
        }

        private void FieldHandlerDependentFieldValueChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            // Passes the dependency's original event arguments; the permissions variant below
            // passes null.
            _dependentFieldHandler?.OnDependencyChanged(this, DependentDataType.Field, eventArgs);
        }

        private void SuggestionProviderDependentFieldValueChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            // The suggestion provider is only told that something changed, without the event
            // details.
            SuggestionProvider?.OnDependenciesChanged();
        }

        private void FieldHandlerDependentPermissionsChanged(object sender, EventArgs eventArgs)
        {
            _dependentFieldHandler?.OnDependencyChanged(this, DependentDataType.Permissions, null);
        }

        private void SuggestionProviderDependentPermissionsChanged(object sender, EventArgs eventArgs)
        {
            SuggestionProvider?.OnDependenciesChanged();
        }

        /// <summary>
        /// Delegates to the coordinator with this field as the subject.
        /// </summary>
        public IDisposable WithSingleValueChange(bool cachedMode)
        {
            return _coreDataChangeCoordinator.WithSingleValueChange(this, cachedMode);
        }

        public IDisposable WithNoValueChange()
        {
            return _coreDataChangeCoordinator.WithNoValueChange(this);
        }

        /// <summary>
        /// Same as TriggerValueChangedWithoutOldValue.
        /// </summary>
        public void TriggerValueChanged() => TriggerValueChangedWithoutOldValue();
        
        public void TriggerValueChangedWithoutOldValue()
        {
            OnValueChanged(ValueChangedEventArgs.CreateWithoutOldValue(_coreDataObject, FieldName));
        }

        public void TriggerValueChangedWithOldValue(object oldObjectValue)
        {
            // The old value is wrapped using the field's current Definition.
            var eventArgs = ValueChangedEventArgs.CreateWithWrappedOldValue(_coreDataObject, FieldName, oldObjectValue, Definition);
            OnValueChanged(eventArgs);
        }

        /// <summary>
        /// The event is not raised directly here; the coordinator decides whether and when to call
        /// back RaiseChangeEvent.
        /// </summary>
        private void OnValueChanged(ValueChangedEventArgs eventArgs)
        {
            _coreDataChangeCoordinator.RaiseValueChange(this, eventArgs);
        }

        /// <summary>
        /// Called by the coordinator. Listeners of ValueChanged run first, and the validation state
        /// is re-raised only while the owning object is in edit mode.
        /// </summary>
        void ICoreDataChangeEventOwner<ValueChangedEventArgs>.RaiseChangeEvent(ValueChangedEventArgs eventArgs)
        {
            ValueChanged?.Invoke(this, eventArgs);

            if (_coreDataObject.IsEditingObject)
            {
                TriggerValidationStateChanged();
            }
        }

        /// <summary>
        /// A handler that signals a change produces a value change event without an old value.
        /// </summary>
        private void OnFieldHandlerChanged(object sender, EventArgs eventArgs)
        {
            TriggerValueChangedWithoutOldValue();
        }

        /// <summary>
        /// Assignments are ignored while a handler override exists or when the value is unchanged;
        /// otherwise InputStateChanged fires with the previous and new states.
        /// </summary>
        public FieldInputState InputState
        {
            get => _inputState;
            set
            {
                if (_fieldHandler.InputStateOverride != null)
                {
                    return;
                }
                
                if (_inputState == value)
                {
                    return;
                }

                var previousInputState = _inputState;

                _inputState = value;

                OnInputStateChanged(previousInputState, _inputState);
            }
        }

        public event FieldInputStateChangedEventHandler InputStateChanged;

        /// <summary>
        /// Raises the event with the same state as both previous and new, so listeners can refresh
        /// without a real change.
        /// </summary>
        public void TriggerInputStateChanged()
        {
            OnInputStateChanged(InputState, InputState);
        }

        protected virtual void OnInputStateChanged(FieldInputState previousInputState, FieldInputState newInputState)
        {
            InputStateChanged?.Invoke(this, new FieldInputStateChangedEventArgs(previousInputState, newInputState));
        }

        /// <summary>
        /// Custom accessors: the EventCoordinator is built on the first subscription and receives
        /// callbacks that register and unregister validator dependency tracking for this field.
        /// Removing a handler before any add is a no-op.
        /// </summary>
        public event EventHandler ValidationStateChanged
        {
            add
            {
                if (_validationStateChangedEventCoordinator == null)
                {
                    _validationStateChangedEventCoordinator = new EventCoordinator(
                        this,
                        RegisterToValidationChanges,
                        UnregisterFromValidationChanges);
                }

                _validationStateChangedEventCoordinator.Add(value);
            }
            remove => _validationStateChangedEventCoordinator?.Remove(value);
        }

        private void RegisterToValidationChanges()
        {
            // Tracking is skipped outside edit mode; the validator itself may also be null.
            if (!_coreDataObject.IsEditingObject)
            {
                return;
            }

            _coreDataValidator?.RegisterToFieldValidationDependencyChanges(FieldName);
        }

        private void UnregisterFromValidationChanges()
        {
            if (!_coreDataObject.IsEditingObject)
            {
                return;
            }

            _coreDataValidator?.UnregisterFromFieldValidationDependencyChanges(FieldName);
        }

        /// <summary>
        /// Public entry that re-raises ValidationStateChanged, for example when something this
        /// field's validation depends on changes.
        /// </summary>
        public void OnValidationDependencyChanged()
        {
            TriggerValidationStateChanged();
        }

        private void TriggerValidationStateChanged()
        {
            // Does nothing while no one has subscribed.
            _validationStateChangedEventCoordinator?.Invoke(EventArgs.Empty);
        }

        public async Task<IEnumerable<ValidationIssue>> ValidateAsync(
            CoreDataValidationType validationTypes = CoreDataValidationType.All)
        {
            // With no validator the result is an empty sequence.
            if (_coreDataValidator == null)
            {
                return Array.Empty<ValidationIssue>();
            }

            return await _coreDataValidator.ValidateFieldAsync(FieldName, validationTypes);
        }

        #region Interface IFieldHandlerField

        FieldName IFieldHandlerField.Name => FieldName;

        /// <summary>
        /// Handlers get the wrapped data object, not the core data object.
        /// </summary>
        IDataObject IFieldHandlerField.DataObject => _coreDataObject.WrappedDataObject;

        IObjectTypeDefinition IFieldHandlerField.ObjectTypeDefinition => _coreDataObject.ObjectTypeDefinition;

        IFieldDefinition IFieldHandlerField.Definition => Definition;

        IDependentFields IFieldHandlerField.DependentFields => _dependentFields;

        /// <summary>
        /// Reflects the owner's edit mode at the time of each read.
        /// </summary>
        bool IFieldHandlerField.Editing => _coreDataObject.IsEditingObject;

        IFieldHandler IFieldHandlerField.Handler => _fieldHandler;

        void IFieldHandlerField.TriggerValueChangedWithoutOldValue()
        {
            TriggerValueChangedWithoutOldValue();
        }

        void IFieldHandlerField.TriggerValueChangedWithOldValue(object oldObjectValue)
        {
            TriggerValueChangedWithOldValue(oldObjectValue);
        }

        IDisposable IFieldHandlerField.WithNoValueChange()
        {
            return WithNoValueChange();
        }

        #endregion
    }
}
