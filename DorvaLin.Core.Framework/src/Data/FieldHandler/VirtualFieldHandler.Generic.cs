/*
 * Typed base for virtual field handlers. The generic GetValue and SetValue box through object and
 * cast to and from TFieldValueType, so a non-null value of another type throws
 * InvalidCastException. Subclasses implement only the typed get and set against the data object
 * and its dependent fields.
 */
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.FieldHandler
{
    public abstract class VirtualFieldHandler<TFieldValueType> : VirtualFieldHandler
    {
        public override T GetValue<T>(IFieldHandlerField field)
        {
            return (T)(object)GetValue(field.DataObject, field.DependentFields);
        }

        public override void SetValue<T>(IFieldHandlerField field, T value)
        {
            SetValue(field.DataObject, field.DependentFields, (TFieldValueType)(object)value);
        }

        protected abstract TFieldValueType GetValue(IDataObject dataObject, IDependentFields dependentFields);
        protected abstract void SetValue(IDataObject dataObject, IDependentFields dependentFields, TFieldValueType value);
    }
}
