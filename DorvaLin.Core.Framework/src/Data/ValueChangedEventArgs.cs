/*
 * Carries a single field change on a data object, with the field's previous value when one is
 * known. The factory methods pick one of three forms: no old value, a plain old value, or a
 * wrapped old value together with the field definition needed to unwrap it. CreateBatched copies
 * another instance's data and marks it as batched over a list of fields. GetOldValue either casts
 * the stored value or converts it through DataObjectValueConverter.
 */
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data
{
    public class ValueChangedEventArgs : CoreDataObjectFieldValuesChangedEventArgs
    {
        private readonly object _oldValue;

        private readonly IFieldDefinition _unwrapFieldDefinition;

        public FieldName FieldName { get; set; }

        public bool HasOldValue { get; }

        /// <summary>
        /// This is null except for instances built by CreateBatched.
        /// </summary>
        public FieldName[] FieldsInBatch { get; }

        internal static ValueChangedEventArgs CreateWithoutOldValue(ICoreDataObject coreDataObject, FieldName fieldName)
        {
            return new ValueChangedEventArgs(
                coreDataObject,
                fieldName,
                false,
                null,
                null);
        }

        internal static ValueChangedEventArgs CreateWithOldValue(ICoreDataObject coreDataObject, FieldName fieldName, object oldValue)
        {
            return new ValueChangedEventArgs(
                coreDataObject,
                fieldName,
                true,
                oldValue,
                null);
        }

        /// <summary>
        /// The stored value stays wrapped. Unwrapping is deferred to GetOldValue, which uses the
        /// given definition.
        /// </summary>
        internal static ValueChangedEventArgs CreateWithWrappedOldValue(ICoreDataObject coreDataObject, FieldName fieldName,
            object wrappedOldValue, IFieldDefinition fieldDefinition)
        {
            return new ValueChangedEventArgs(
                coreDataObject,
                fieldName,
                true,
                wrappedOldValue,
                fieldDefinition);
        }

        /// <summary>
        /// The source's private old value and unwrap definition are copied directly. Only the data
        /// object, the batch flag and the field list change.
        /// </summary>
        internal static ValueChangedEventArgs CreateBatched(ICoreDataObject coreDataObject, ValueChangedEventArgs sourceEventArgs, FieldName[] fieldsInBatch)
        {
            return new ValueChangedEventArgs(
                coreDataObject, 
                sourceEventArgs.FieldName, 
                sourceEventArgs.HasOldValue, 
                sourceEventArgs._oldValue,
                sourceEventArgs._unwrapFieldDefinition,
                batched: true,
                fieldsInBatch: fieldsInBatch);
        }

        private ValueChangedEventArgs(ICoreDataObject coreDataObject, FieldName fieldName, bool hasOldValue, object oldValue, IFieldDefinition unwrapFieldDefinition, bool batched = false, FieldName[] fieldsInBatch = null) : 
            base(coreDataObject, fieldsInBatch ?? new [] { fieldName }, batched)
        {
            FieldName = fieldName;
            HasOldValue = hasOldValue;
            _oldValue = oldValue;
            _unwrapFieldDefinition = unwrapFieldDefinition;

            FieldsInBatch = fieldsInBatch;
        }
        
        /// <summary>
        /// Leaves the old value and unwrap definition at null and FieldsInBatch unset.
        /// </summary>
        internal ValueChangedEventArgs(ICoreDataObject coreDataObject, FieldName fieldName) : 
            base(coreDataObject, new [] { fieldName }, false)
        {
            FieldName = fieldName;
            HasOldValue = false;
        }

        /// <summary>
        /// Check HasOldValue first. Without an old value the stored object is null, and casting
        /// null to a non-nullable value type such as int throws.
        /// </summary>
        public T GetOldValue<T>()
        {
            if (_unwrapFieldDefinition == null)
            {
                return (T) _oldValue;
            }

            // Used only when a definition was supplied through CreateWithWrappedOldValue or copied
            // by CreateBatched.
            return DataObjectValueConverter.UnwrapValue<T>(_oldValue, _unwrapFieldDefinition);
        }
    }
}
