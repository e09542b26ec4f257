/*
 * Base for handlers that attach to an existing database field of a given object type and only add
 * to its definition. Every read, write, lock, right and dirty check goes straight to the shared
 * DatabaseFieldHandler instance, so the field behaves exactly like the stored one. Subclasses
 * supply only ExtendFieldDefinition. No dependencies are declared, the input state is not
 * overridden (null), and dependency changes are ignored.
 */
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.FieldHandler
{
    /// <summary>
    /// A FieldHandler implementation that extends an existing field of an existing type in the data model.
    /// </summary>
    public abstract class DatabaseExtendingFieldHandler : ICustomDatabaseFieldHandler
    {
        /// <inheritdoc />
        public ObjectTypeName ObjectTypeName { get; }

        /// <inheritdoc />
        public FieldName FieldName { get; }

        /// <inheritdoc />
        public DependentDataReferences Dependencies => DependentDataReferences.Empty;

        /// <inheritdoc />
        public FieldInputState? InputStateOverride => null;

        /// <summary>
        /// The object type and field name identify which existing field this handler attaches to.
        /// Both are fixed at construction.
        /// </summary>
        protected DatabaseExtendingFieldHandler(
            ObjectTypeName objectTypeName,
            FieldName fieldName)
        {
            ObjectTypeName = objectTypeName;
            FieldName = fieldName;
        }

        /// <inheritdoc />
        public bool IsLocked(IFieldHandlerField field)
        {
            return DatabaseFieldHandler.Instance.IsLocked(field);
        }

        /// <inheritdoc />
        public FieldRight GetRight(IFieldHandlerField field)
        {
            return DatabaseFieldHandler.Instance.GetRight(field);
        }

        /// <inheritdoc />
        public T GetValue<T>(IFieldHandlerField field) => DatabaseFieldHandler.Instance.GetValue<T>(field);

        /// <inheritdoc />
        public void SetValue<T>(IFieldHandlerField field, T value) => DatabaseFieldHandler.Instance.SetValue(field, value);

        /// <inheritdoc />
        public bool IsDirty(IFieldHandlerField field)
        {
            // Values are written through the database handler, so dirty tracking also comes from
            // it and reflects SetValue calls made through this handler.
            return DatabaseFieldHandler.Instance.IsDirty(field);
        }

        /// <inheritdoc />
        public void OnDependencyChanged(IFieldHandlerField field, DependentDataType changedDependencyType, ValueChangedEventArgs dependentFieldValueChangedEventArgs)
        {
            // This does not support recalculation.
        }

        /// <inheritdoc />
        public abstract void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition);
    }
}
