using System;
using VelreRa.Util;
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.Framework.Data.FieldHandler
{
    /// <summary>
    /// A FieldHandler implementation of a virtual field that allows for trasparent delegation to a base
    /// field of another data type. This delegation can be implemented by the developer but methods have 
    /// been provided for simplified usage of common patterns. For more flexibility, the developer can
    /// inherit from this class just like the other FieldHandler implementations. For simple relationships
    /// between field types, the DelegatingFieldHandler TFieldValueType TDelegatedFieldValueType variant
    /// can be used.
    /// </summary>
    public abstract class DelegatingFieldHandler<TFieldValueType> : VirtualFieldHandler<TFieldValueType>, IDelegatingFieldHandler
    {
        /// <inheritdoc />
        public abstract FieldType FieldType { get; }

        /// <inheritdoc />
        public abstract CustomFieldType CustomFieldType { get; }

        /// <inheritdoc />
        public abstract FieldName DelegatedFieldName { get; }

        /// <inheritdoc />
        public override DependentDataReferences Dependencies => DependentDataReferences.Empty;
    }

    /// <summary>
    /// A FieldHandler implementation of a virtual field that allows for trasparent delegation to a base
    /// field of a different data type. The default TFieldValueType, TDelegatedFieldValueType is a 
    /// 'sub-class' of DelegatingFieldHandler<TFieldValueType> that allows for a default field name
    /// and automatically transparently delegates the behavior of the invariant fields. For more 
    /// flexibility, the developer can inherit from DelegatingFieldHandler<TFieldValueType>
    /// just as with all of the other FieldHandler implementations.
    /// </summary>
    public abstract class DelegatingFieldHandler<TFieldValueType, TDelegatedFieldValueType> : DelegatingFieldHandler<TFieldValueType>
    {
        /// <summary>
        /// Cached on first use; DelegatedFieldName is read only once, so it must not change later.
        /// </summary>
        private FieldName _defaultDelegatingFieldName;

        /// <inheritdoc />
        public override FieldName FieldName => GetDefaultDelegatingFieldName();

        private FieldName GetDefaultDelegatingFieldName()
        {
            if (_defaultDelegatingFieldName == null)
            {
                var typeName = typeof(TFieldValueType).GetNonNullableType().Name;
                // For example, delegated field AMOUNT with TFieldValueType decimal? gives
                // "AMOUNT_DELEGATE_Decimal", as nullable wrappers are stripped.
                _defaultDelegatingFieldName = (FieldName)String.Format("{0}_DELEGATE_{1}", DelegatedFieldName, typeName);
            }

            return _defaultDelegatingFieldName;
        }

        /// <inheritdoc />
        public override bool IsLocked(IFieldHandlerField field)
        {
            // When the delegated field is not in the object type, the virtual field is reported
            // unlocked.
            if (!field.ObjectTypeDefinition.Fields.TryGetValue(DelegatedFieldName, out var delegatedFieldDefinition))
            {
                return false;
            }

            return DatabaseFieldHandler.Instance.IsLocked(field.DataObject, field.ObjectTypeDefinition, delegatedFieldDefinition);
        }

        /// <inheritdoc />
        public override FieldRight GetRight(IFieldHandlerField field)
        {
            if (!field.ObjectTypeDefinition.Fields.TryGetValue(DelegatedFieldName, out var delegatedFieldDefinition))
            {
                // Undefined here, unlike DependentFields, which uses Unknown for a missing field.
                return FieldRight.NoRight;
            }

            return DatabaseFieldHandler.Instance.GetRight(field.DataObject, field.ObjectTypeDefinition, delegatedFieldDefinition);
        }

        /// <inheritdoc />
        public override T GetValue<T>(IFieldHandlerField field)
        {
            // The get operation has to do some manual delegating due to the need for dynamic types here.
            if (TryGetDelegatedFieldValue<T>(field.DataObject, out var value))
            {
                // Assignable types read straight from the delegated field; otherwise the typed
                // virtual getter is used.
                return value;
            }

            return (T)(object)GetValue(field.DataObject, field.DependentFields);
        }

        /// <inheritdoc />
        public override void SetValue<T>(IFieldHandlerField field, T value)
        {
            // The set operation has to do some manual delegating due to the need for dynamic types here.
            var objectValue = (object)value;
            // Values the delegated field accepts are written there; others must cast to
            // TFieldValueType or throw.
            if (TrySetDelegatedFieldValue(field.DataObject, objectValue))
            {
                return;
            }

            SetValue(field.DataObject, field.DependentFields, (TFieldValueType)objectValue);
        }

        private bool TryGetDelegatedFieldValue<TRequestedValueType>(IDataObject dataObject, out TRequestedValueType value)
        {
            TypeAssignability assignability;
            // Any value can be given as object, so the checker is not asked for this case.
            if (typeof(TRequestedValueType) == typeof(object))
            {
                // Manually specify assignment to prevent probable boxing due to assignability check algorithm.
                assignability = TypeAssignability.RequiresBoxing;
            }
            else
            {
                assignability = TypeAssignabilityChecker.GetTypeAssignability(typeof(TRequestedValueType), typeof(TDelegatedFieldValueType));
            }

            switch (assignability)
            {
                case TypeAssignability.Assignable:
                    value = (TRequestedValueType)(object)GetDelegatedFieldValue(dataObject);
                    return true;
                case TypeAssignability.AutomaticallyWrapped:
                    // Since the delegating type can be assigned without an explicit cast, null assignment would simply cast the null.
                    // Therefore, we check for a null value here and cast the requested type to its default null value directly.
                    var delegateValue = GetDelegatedFieldValue(dataObject);
                    // A null delegate value gives default(T) and is never cast.
                    value = delegateValue == null ? default : (TRequestedValueType)(object)delegateValue;
                    return true;
                // RequiresBoxing and other results fall back to the virtual getter, and so does
                // the object case set above.
                default:
                    value = default;
                    return false;
            }
        }

        private bool TrySetDelegatedFieldValue(IDataObject dataObject, object value)
        {
            TypeAssignability assignability;
            // Direct type match comes first; a null value never matches an "is" test.
            if (value is TDelegatedFieldValueType)
            {
                assignability = TypeAssignability.Assignable;
            }
            else if (value == null)
            {
                assignability = TypeAssignability.AutomaticallyWrapped;
            }
            else
            {
                var valueType = value.GetType();
                // Note the argument order is reversed from the getter: target is the delegated
                // type, source is the value's runtime type.
                assignability = TypeAssignabilityChecker.GetTypeAssignability(typeof(TDelegatedFieldValueType), valueType);
            }

            switch (assignability)
            {
                case TypeAssignability.Assignable:
                    // This single cast also asserts that 'value' is the correct type.
                    SetDelegatedFieldValue(dataObject, (TDelegatedFieldValueType)value);
                    return true;
                case TypeAssignability.AutomaticallyWrapped:
                    // Value is either a dynamic wrapper of a delegate type or null
                    // The .SetField(FieldName) operation requires an explicit cast on a null
                    // value or else throws an exception.
                    if (value == null)
                    {
                        // Null is passed as default of the delegated type, so SetField gets a
                        // typed value.
                        SetDelegatedFieldValue(dataObject, default);
                    }
                    else
                    {
                        SetDelegatedFieldValue(dataObject, (TDelegatedFieldValueType)value);
                    }

                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// This method should be overridden if the delegate field type is not declared in the object
        /// type of the field handler or if a calculated or otherwise redirected field value
        /// is to be used.
        /// </summary>
        /// <param name="dataObject"></param>
        /// <returns></returns>
        protected virtual TDelegatedFieldValueType GetDelegatedFieldValue(IDataObject dataObject)
        {
            // With no data object the result is default, not an exception.
            if (dataObject == null)
            {
                return default;
            }

            return dataObject.GetField<TDelegatedFieldValueType>(DelegatedFieldName);
        }

        /// <summary>
        /// This method should be overridden if the delegate field type is not declared in the object
        /// type of the field handler or if a calculated or otherwise redirected field value
        /// is to be used.
        /// </summary>
        /// <param name="dataObject"></param>
        /// <returns></returns>
        protected virtual void SetDelegatedFieldValue(IDataObject dataObject, TDelegatedFieldValueType value)
        {
            // With no data object nothing is written.
            dataObject?.SetField(DelegatedFieldName, value);
        }
    }
}
