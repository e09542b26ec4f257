using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.Framework.Data.FieldHandler
{
    /// <summary>
    /// A FieldHandler implementation of a virtual field that is disabled.
    /// Does not allow changing of input state or field right because the value cannot be modified at all.
    /// </summary>
    public abstract class ComputedFieldHandler<TFieldValueType> : VirtualFieldHandler<TFieldValueType>
    {
        /// <inheritdoc />
        public sealed override FieldInputState? InputStateOverride => FieldInputState.Disabled;

        /// <inheritdoc />
        public override FieldRight GetRight(IFieldHandlerField field)
        {
            // No right is granted because the value can never be written; this holds for every
            // subclass unless it overrides.
            return FieldRight.NoRight;
        }

        /// <summary>
        /// Sealed so that no subclass can make a computed field writable; assigned values are
        /// discarded.
        /// </summary>
        protected sealed override void SetValue(IDataObject dataObject, IDependentFields dependentFields, TFieldValueType value)
        {
            // Left blank intentionally because this is a read-only field.
            // GetValue(IDataObject, IDependentFields) does not support this field type, setting should never be called on this field.
        }

        /// <summary>
        /// Subclasses cannot add to the stored field definition, since the field exists only
        /// virtually.
        /// </summary>
        public override void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
        {
            // Left blank intentionally. This is virtual field only, any field definition extension methods do not apply.
        }
    }
}
