/*
 * Keeps one data object's preferred contact method inside its list of allowed contact methods.
 * When the object is set, the listener looks up both fields once and subscribes to their
 * ValueChanged events. If the preferred value changes to a method missing from the allowed list,
 * the matching possible value is added to that list. If the allowed list changes so that it no
 * longer holds the preferred method, the preferred field is cleared. A shared flag stops each
 * write from being handled again as a user change, and batched changes are skipped, as are changes
 * whose target field has a right no higher than Read.
 */
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Listener;
using DorvaLin.Core.Framework.Data.ValueType;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    public abstract class AddressPreferredContactMethodListenerBase : CoreDataObjectListenerBase
    {
        /// <summary>
        /// Cached on the first OnDataObjectSet and never replaced, so a later call with another
        /// object keeps these fields and adds no further handlers.
        /// </summary>
        private ICoreField _allowedContactMethodField;
        private ICoreField _preferredContactMethodField;
        /// <summary>
        /// True while a handler is writing the other field, so a ValueChanged raised by that write
        /// returns at once instead of starting the opposite correction.
        /// </summary>
        private bool       _settingCalculatedValue;

        /// <summary>
        /// Subclasses supply the backend-specific field names that are looked up on the data
        /// object.
        /// </summary>
        protected abstract FieldName AllowedContactMethodFieldName { get; }
        protected abstract FieldName PreferredContactMethodFieldName { get; }

        public override void OnDataObjectSet(ICoreDataObject coreDataObject)
        {
            this.RegisterToPreferredContactMethodFieldChanges(coreDataObject);
        }

        private void RegisterToPreferredContactMethodFieldChanges(ICoreDataObject coreDataObject)
        {
            if (this._preferredContactMethodField == null)
            {
                this._preferredContactMethodField = coreDataObject[this.PreferredContactMethodFieldName];
                this._preferredContactMethodField.ValueChanged += this.PreferredContactMethodFieldOnValueChanged;
            }

            if (this._allowedContactMethodField == null)
            {
                this._allowedContactMethodField = coreDataObject[this.AllowedContactMethodFieldName];
                this._allowedContactMethodField.ValueChanged += this.AllowedContactMethodFieldOnValueChanged;
            }
        }

        private void PreferredContactMethodFieldOnValueChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            // Nothing is done for a change caused by this listener, for a batched change, or when
            // the allowed field is at most readable and so cannot take the added value.
            if (this._settingCalculatedValue || ((CoreDataObjectFieldValuesChangedEventArgs)eventArgs).Batched || this._allowedContactMethodField.Right <= FieldRight.Read) return;
            var preferredContactMethodsAccessor = this._preferredContactMethodField?.GetValue<ISuggestedValue>();
            var allowedContactMethodsAccessor   = this._allowedContactMethodField?.GetValue<ISuggestedValue>();
            if (preferredContactMethodsAccessor == null || allowedContactMethodsAccessor == null) return;

            var possibleContactMethods = this.GetNewContactMethodPossibleValues(preferredContactMethodsAccessor, allowedContactMethodsAccessor);
            // Null means the preferred method is already allowed, is unset, or has no matching
            // possible value, so the allowed list stays as it is.
            if (possibleContactMethods == null) return;

            try
            {
                // The flag is reset in finally so that an exception thrown by Set does not leave
                // later changes ignored.
                this._settingCalculatedValue = true;
                allowedContactMethodsAccessor.Set(possibleContactMethods);
            }
            finally
            {
                this._settingCalculatedValue = false;
            }
        }

        private void AllowedContactMethodFieldOnValueChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            if (this._settingCalculatedValue || ((CoreDataObjectFieldValuesChangedEventArgs)eventArgs).Batched || this._preferredContactMethodField.Right <= FieldRight.Read) return;
            var preferredContactMethodsAccessor = this._preferredContactMethodField.GetValue<ISuggestedValue>();
            var allowedContactMethodsAccessor   = this._allowedContactMethodField.GetValue<ISuggestedValue>();
            if (preferredContactMethodsAccessor == null || allowedContactMethodsAccessor == null) return;
            // The preferred field is cleared only when the allowed list is missing or lacks the
            // preferred display value.
            if (this.AllowedContactMethodsContainsPreferredContactMethod(preferredContactMethodsAccessor, allowedContactMethodsAccessor)) return;

            try
            {
                this._settingCalculatedValue = true;
                preferredContactMethodsAccessor.Clear();
            }
            finally
            {
                this._settingCalculatedValue = false;
            }
        }

        /// <summary>
        /// Only the first selected value counts; the result is its display string, or null when the
        /// accessor, its Values or the first value is null, or the list is empty.
        /// </summary>
        private string GetPreferredContactMethod(ISuggestedValue preferredContactMethodsAccessor)
        {
            if (preferredContactMethodsAccessor == null) return null;
            var preferredContactMethods = preferredContactMethodsAccessor.Values;
            if (preferredContactMethods == null) return null;
            var preferredContactMethodValue = preferredContactMethods.FirstOrDefault();
            return preferredContactMethodValue?.GetDisplayValue<string>();
        }

        /// <summary>
        /// The projection is lazy, so display values are read again each time it is enumerated.
        /// </summary>
        private IEnumerable<string> GetAllowedContactMethods(ISuggestedValue allowedContactMethodsAccessor)
        {
            if (allowedContactMethodsAccessor == null) return null;
            return allowedContactMethodsAccessor.Values?.Select(value => value.GetDisplayValue<string>());
        }

        /// <summary>
        /// Example: preferred "Email", allowed {Phone, Visit}: Contains fails, the possible value
        /// whose display matches "email" ignoring case is found, and {Phone, Visit, Email} is
        /// returned.
        /// </summary>
        private IEnumerable<IPossibleValue> GetNewContactMethodPossibleValues(ISuggestedValue preferredContactMethodsAccessor, ISuggestedValue allowedContactMethodsAccessor)
        {
            var preferredContactMethodDisplayValue = this.GetPreferredContactMethod(preferredContactMethodsAccessor);
            var allowedContactMethodDisplayValues  = this.GetAllowedContactMethods(allowedContactMethodsAccessor);
            if (preferredContactMethodDisplayValue == null || allowedContactMethodDisplayValues == null) return null;
            // This check uses case-sensitive string equality, while the lookup below ignores case.
            if (allowedContactMethodDisplayValues.Contains(preferredContactMethodDisplayValue)) return null;

            var possiblePreferredContactMethodValue = allowedContactMethodsAccessor?.PossibleValues?.FirstOrDefault(value => string.Equals(preferredContactMethodDisplayValue, value.GetDisplayValue<string>(), System.StringComparison.OrdinalIgnoreCase));
            if (possiblePreferredContactMethodValue == null) return null;
            // Union drops the new value if it already equals an entry under the values' own
            // equality.
            return allowedContactMethodsAccessor?.Values?.Union(new List<IPossibleValue> { possiblePreferredContactMethodValue });
        }

        private bool AllowedContactMethodsContainsPreferredContactMethod(ISuggestedValue preferredContactMethodsAccessor, ISuggestedValue allowedContactMethodsAccessor)
        {
            var preferredContactMethodDisplayValue = this.GetPreferredContactMethod(preferredContactMethodsAccessor);
            var allowedContactMethodDisplayValues  = this.GetAllowedContactMethods(allowedContactMethodsAccessor);
            // A null allowed accessor or value list counts as not containing the preferred method.
            return allowedContactMethodDisplayValues != null && allowedContactMethodDisplayValues.Contains(preferredContactMethodDisplayValue);
        }
    }
}
