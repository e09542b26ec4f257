/*
 * Presents a set of boolean appointment fields as one selection-style string field; subclasses
 * supply which suggestion string maps to which bool field. Reading returns the key of the first
 * true field for single cardinality, otherwise the comma-joined keys of all true fields. Writing
 * parses the string the same way and sets every mapped bool field to true or false. Lock state and
 * rights are combined over all mapped fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelreRa.Extensions;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    public abstract class AppointmentRecurrenceBoolFieldMappingSuggestionsFieldHandler : VirtualFieldHandler
    {
        /// <summary>
        /// Filled once in the constructor; its order decides which key wins for single cardinality
        /// and the order of keys in the joined string.
        /// </summary>
        private readonly KeyValuePair<string, FieldName>[] _suggestionToFieldMap;
        
        protected abstract IEnumerable<KeyValuePair<string, FieldName>> CreateSuggestionToFieldMappings();

        public override ObjectTypeName ObjectTypeName => ObjectTypeNames.Appointment;

        public override DependentDataReferences Dependencies
            => DependentDataReferences.WithFields(_suggestionToFieldMap.Select(mapping => mapping.Value));

        /// <summary>
        /// The abstract mapping method runs from the base constructor, before any derived
        /// constructor body, so implementations must not rely on state set there.
        /// </summary>
        protected AppointmentRecurrenceBoolFieldMappingSuggestionsFieldHandler()
        {
            _suggestionToFieldMap = CreateSuggestionToFieldMappings().ToArray();
        }

        public override void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
        {
            fieldDefinition.PossibleValues = new PossibleValues(_suggestionToFieldMap
                .Select(mapping => new PossibleValue(mapping.Key)));
        }

        /// <summary>
        /// The combined field counts as locked as soon as any one mapped field is locked.
        /// </summary>
        public override bool IsLocked(IFieldHandlerField field)
        {
            return _suggestionToFieldMap.Any(mapping => field.DependentFields.IsLocked(mapping.Value));
        }

        /// <summary>
        /// Returns the lowest right among the mapped fields.
        /// </summary>
        public override FieldRight GetRight(IFieldHandlerField field)
        {
            return _suggestionToFieldMap.Min(mapping => field.DependentFields.GetRight(mapping.Value));
        }

        public override T GetValue<T>(IFieldHandlerField field)
        {
            // Boxing through object lets the string result be returned as T, so T must be a type a
            // string or null can be cast to.
            return (T) (object) GetValue(field);
        }

        private string GetValue(IFieldHandlerField field)
        {
            PossibleValueCardinality? cardinality = field.Definition.PossibleValueCardinality;
            // Example with map {"Mon"→A, "Tue"→B}, A=false, B=true: single cardinality gives
            // "Tue". With none true, FirstOrDefault returns a default pair whose Key is null. A
            // null bool counts as not selected.
            if (cardinality == PossibleValueCardinality.One || cardinality == PossibleValueCardinality.ZeroToOne)
            {
                return _suggestionToFieldMap
                    .FirstOrDefault(mapping => field.DependentFields.GetValue<bool?>(mapping.Value) == true)
                    .Key;
            }

            // With A and B both true this gives "Mon,Tue"; with none true it gives an empty
            // string.
            return string.Join(",", _suggestionToFieldMap
                .Where(mapping => field.DependentFields.GetValue<bool?>(mapping.Value) == true)
                .Select(mapping => mapping.Key));
        }

        public override void SetValue<T>(IFieldHandlerField field, T value)
        {
            SetValue(field, value as string);
        }

        private void SetValue(IFieldHandlerField field, string value)
        {
            IEnumerable<string> selection = GetSelection(field.Definition.PossibleValueCardinality, value);
            // GroupJoin keeps every mapping even without a match, so unselected keys become false.
            // Selected strings that match no key are ignored. Example: "Tue" sets A=false and
            // B=true.
            foreach (KeyValuePair<FieldName, bool> item in _suggestionToFieldMap
                .GroupJoin(selection, mapping => mapping.Key, item => item, (mapping, item) => new KeyValuePair<FieldName, bool>(mapping.Value, item.Any())))
            {
                field.DependentFields.SetValue(item.Key, (bool?) item.Value);
            }
        }

        private IEnumerable<string> GetSelection(PossibleValueCardinality? cardinality, string value)
        {
            if (cardinality == PossibleValueCardinality.One || cardinality == PossibleValueCardinality.ZeroToOne)
            {
                // Single cardinality passes the value through unsplit, so a value containing a
                // comma matches no key.
                return value.Yield();
            }

            // Null is treated as empty, and parts are trimmed with blanks dropped, so "Mon,,Tue "
            // selects Mon and Tue.
            return (value ?? string.Empty)
                .Split(new[] {','}).Select(item => item.Trim())
                .Where(item => !string.IsNullOrEmpty(item));
        }
    }
}
