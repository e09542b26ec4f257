/*
 * Supplies the shared behaviour for a suggestion field that mirrors one integer field of an
 * appointment as a string-keyed choice list. The derived class names the target field and supplies
 * the integer-to-label choices. Reads convert the stored integer to its key string, and writes
 * parse the string back. Lock state, rights and the display name all come from the target field.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    public abstract class AppointmentRecurrenceSuggestionFieldHandlerBase : VirtualFieldHandler
    {
        protected abstract FieldName TargetFieldName { get; }

        public override ObjectTypeName ObjectTypeName => ObjectTypeNames.Appointment;
        public override DependentDataReferences Dependencies { get; }

        /// <summary>
        /// TargetFieldName and CreatePossibleValues are called from this constructor, before any
        /// derived constructor body runs, so overrides must not rely on derived instance state.
        /// Duplicate keys make ToDictionary throw.
        /// </summary>
        protected AppointmentRecurrenceSuggestionFieldHandlerBase()
        {
            _possibleValues = CreatePossibleValues().ToDictionary(kv => kv.Key, kv => kv.Value);
            Dependencies = DependentDataReferences.WithFields(TargetFieldName);
        }

        public override void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
        {
            IEnumerable<PossibleValue> possibleValues = _possibleValues.Select(kv => new PossibleValue(kv.Key.ToString(), kv.Value));
            fieldDefinition.PossibleValues = new PossibleValues(possibleValues);

            if (objectTypeDefinition.Fields.TryGetValue(TargetFieldName, out FieldDefinition targetField))
            {
                fieldDefinition.DisplayName = targetField.DisplayName;
            }
        }

        protected abstract IEnumerable<KeyValuePair<int, string>> CreatePossibleValues();

        public override bool IsLocked(IFieldHandlerField field)
        {
            return field.DependentFields.IsLocked(TargetFieldName);
        }

        public override FieldRight GetRight(IFieldHandlerField field)
        {
            return field.DependentFields.GetRight(TargetFieldName);
        }

        public override T GetValue<T>(IFieldHandlerField field)
        {
            // The string is boxed and then cast, so any T other than string or object fails the
            // cast.
            return (T)(object)GetValue(field);
        }

        private string GetValue(IFieldHandlerField field)
        {
            var fieldValue = field.DependentFields.GetValue<int?>(TargetFieldName);
            if (!fieldValue.HasValue)
            {
                return null;
            }

            // Values above the highest key are clamped to it: with keys 0 to 3, a stored 7 reads
            // as "3". Values below the lowest key are passed through unchanged.
            var stringValue = Math.Min(fieldValue.Value, _possibleValues.Keys.Max()).ToString(CultureInfo.InvariantCulture);
            return stringValue;
        }

        public override void SetValue<T>(IFieldHandlerField field, T value)
        {
            SetValue(field, value as string);
        }

        private void SetValue(IFieldHandlerField field, string value)
        {
            // Null, non-string or unparsable input clears the target field to null.
            int? valueSetInModel = null;
            if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int parsedValue))
            {
                valueSetInModel = parsedValue;
            }

            field.DependentFields.SetValue(TargetFieldName, valueSetInModel);
        }

        private readonly Dictionary<int, string> _possibleValues;
    }
}
