/*
 * Base for string-valued computed fields that apply to every object type, declare no dependencies
 * and derive their text from the data object alone. Sealed overrides route the two-argument
 * GetValue to the abstract one-argument GetValue, and subclasses read fields through the helpers
 * here.
 */
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.FieldHandler
{
    public abstract class SummaryObjectFieldHandler : ComputedFieldHandler<string>
    {
        public sealed override ObjectTypeName ObjectTypeName => FieldHandlerConstants.AllObjectTypeNames;
        public sealed override DependentDataReferences Dependencies => DependentDataReferences.Empty;

        protected sealed override string GetValue(IDataObject dataObject, IDependentFields dependentFields)
        {
            return GetValue(dataObject);
        }

        protected abstract string GetValue(IDataObject dataObject);

        /// <summary>
        /// A missing field gives default. With a definition, the raw value is unwrapped by
        /// DataObjectValueConverter; without one, it is returned only if it already is a TValue,
        /// and no conversion is tried.
        /// </summary>
        protected TValue GetFieldValue<TValue>(
            IDataObject dataObject,
            FieldName fieldName,
            IFieldDefinition fieldDefinition = null)
        {
            if (!dataObject.TryGetField(fieldName, out object fieldValue))
            {
                return default;
            }

            if (fieldDefinition != null)
            {
                return DataObjectValueConverter.UnwrapValue<TValue>(fieldValue, fieldDefinition);
            }

            if (fieldValue is TValue typedValue)
            {
                return typedValue;
            }

            return default;
        }

        /// <summary>
        /// Null results, including missing fields, become an empty string.
        /// </summary>
        protected string GetStringFieldValue(IDataObject dataObject, FieldName fieldName, IFieldDefinition fieldDefinition = null)
        {
            return GetFieldValue<string>(dataObject, fieldName, fieldDefinition) ?? string.Empty;
        }
    }
}
