/*
 * Base for handlers that take over an existing database field and expose it as a typed value. The
 * public generic GetValue and SetValue cast between the requested type and TFieldValue through
 * object, then call the protected typed methods that subclasses implement. Those methods can reach
 * the stored value through GetDatabaseValue and SetDatabaseValue. Lock, right and dirty checks go
 * to the shared DatabaseFieldHandler instance, and a dependency change re-raises the field's
 * value-changed event.
 */
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.Framework.Data.FieldHandler
{
    /// <summary>
    /// A FieldHandler implementation that replaces an existing field and defines a new field type in the data model.
    /// </summary>
    public abstract class DatabaseReplacingFieldHandler<TFieldValue> : ICustomDatabaseFieldHandler
    {
        /// <inheritdoc />
        public abstract ObjectTypeName ObjectTypeName { get; }

        /// <inheritdoc />
        public abstract FieldName FieldName { get; }

        /// <inheritdoc />
        public abstract DependentDataReferences Dependencies { get; }

        protected abstract TFieldValue GetValue(IFieldHandlerField field);

        protected abstract void SetValue(IFieldHandlerField field, TFieldValue value);

        /// <inheritdoc />
        public virtual FieldInputState? InputStateOverride => null;

        /// <inheritdoc />
        public virtual void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
        {
        }

        /// <inheritdoc />
        public virtual bool IsLocked(IFieldHandlerField field)
        {
            return DatabaseFieldHandler.Instance.IsLocked(field);
        }

        /// <inheritdoc />
        public FieldRight GetRight(IFieldHandlerField field)
        {
            return DatabaseFieldHandler.Instance.GetRight(field);
        }

        /// <inheritdoc />
        public T GetValue<T>(IFieldHandlerField field)
        {
            // The cast through object lets the compiler accept any T. At run time it throws
            // InvalidCastException when the value returned by the subclass does not fit T.
            return (T)(object)GetValue(field);
        }

        protected TFieldValue GetDatabaseValue(IFieldHandlerField field)
        {
            return DatabaseFieldHandler.Instance.GetValue<TFieldValue>(field);
        }

        /// <inheritdoc />
        public virtual void SetValue<T>(IFieldHandlerField field, T value)
        {
            // If TFieldValue is a non-nullable value type, a null value fails at this unboxing
            // cast with NullReferenceException before the subclass sees it.
            SetValue(field, (TFieldValue)(object)value);
        }

        protected void SetDatabaseValue(IFieldHandlerField field, TFieldValue value, bool suppressChangeEvent = false)
        {
            // When suppressChangeEvent is true, the write runs inside the scope returned by
            // WithNoValueChange. Otherwise the using statement receives null, which C# allows, and
            // nothing is disposed.
            using (suppressChangeEvent ? field.WithNoValueChange() : null)
            {
                DatabaseFieldHandler.Instance.SetValue(field, value);
            }
        }

        /// <inheritdoc />
        public virtual bool IsDirty(IFieldHandlerField field)
        {
            return DatabaseFieldHandler.Instance.IsDirty(field);
        }

        /// <inheritdoc />
        public virtual void OnDependencyChanged(
            IFieldHandlerField field,
            DependentDataType changedDependencyType,
            ValueChangedEventArgs dependentFieldValueChangedEventArgs)
        {
            // 'Recalculate' by simply setting the current field value again when one of the its dependencies changes.
            field.TriggerValueChangedWithOldValue(DatabaseFieldHandler.Instance.GetValue<object>(field));
        }
    }
}
