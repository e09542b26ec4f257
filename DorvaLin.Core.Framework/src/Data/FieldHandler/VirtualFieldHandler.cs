/*
 * Base for virtual field handlers that leaves object type, field name, dependencies, definition
 * extension and value access to subclasses. By default the field has no input state override, is
 * never locked and has full right. It answers any dependency change with a value change
 * notification without an old value, so readers fetch the value again.
 */
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.FieldHandler
{
    public abstract class VirtualFieldHandler : IVirtualFieldHandler
    {
        public abstract ObjectTypeName ObjectTypeName { get; }
        public abstract FieldName FieldName { get; }

        public virtual FieldInputState? InputStateOverride => null;

        public abstract DependentDataReferences Dependencies { get; }

        public abstract void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition);
        public virtual bool IsLocked(IFieldHandlerField field)
        {
            return false;
        }

        public virtual FieldRight GetRight(IFieldHandlerField field)
        {
            return FieldRight.Full;
        }

        public abstract T GetValue<T>(IFieldHandlerField field);
        public abstract void SetValue<T>(IFieldHandlerField field, T value);

        public virtual void OnDependencyChanged(
            IFieldHandlerField field,
            DependentDataType changedDependencyType,
            ValueChangedEventArgs dependentFieldValueChangedEventArgs)
        {
            field.TriggerValueChangedWithoutOldValue();
        }
    }
}
