/*
 * Holds a field name, an operator and a typed value, checks the operator against the subclass's
 * supported set on construction, and decides whether a data object matches. IsSatisfiedBy reads
 * the object's field, asks for the value to compare against, then compares the two. Subclasses
 * change any of these three steps by overriding GetDataObjectValue, GetFilterValue or Compare.
 */
using System.Collections.Generic;
using System.Linq;

namespace LorleRix.DomainEntity.Query.ComparisonFilter
{
    public abstract class ComparisonFilterBase<T> : IComparisonFilter
    {
        #region Public properties

        public FieldName FieldName { get; }

        public T Value { get; }

        public ComparisonOperator Operator { get; }

        protected abstract IEnumerable<ComparisonOperator> SupportedOperators { get; }

        #endregion


        #region Constructors and destructors

        protected ComparisonFilterBase(FieldName fieldName, ComparisonOperator comparisonOperator, T value)
        {
            FieldName = fieldName;
            Operator = comparisonOperator;
            Value = value;

            // The check runs in the base constructor, before any derived constructor body, so
            // SupportedOperators must not depend on fields that the subclass sets itself.
            if (!CheckFilterParameters())
            {
                throw new InvalidFilterException();
            }
        }

        #endregion


        #region Public methods

        public bool IsSatisfiedBy(IDataObject dataObject)
        {
            var fieldValue = GetDataObjectValue(dataObject);
            var filterValue = GetFilterValue(dataObject);
            return Compare(fieldValue, filterValue);
        }

        public abstract IQueryFilter Clone();

        #endregion


        #region Protected methods

        protected virtual object GetDataObjectValue(IDataObject dataObject)
        {
            return GetDataObjectFieldValue(dataObject, FieldName);
        }


        protected static object GetDataObjectFieldValue(IDataObject dataObject, FieldName fieldName)
        {
            object fieldValue;

            // Lookup tries the name as given and then falls back to GetUnqualifiedFieldName's
            // result. When neither is found the value is null, so a missing field and a null field
            // look the same to Compare.
            if (!dataObject.TryGetField(fieldName, out fieldValue))
            {
                var possibleTableQualifier = fieldName.GetUnqualifiedFieldName();
                if (!dataObject.TryGetField(possibleTableQualifier, out fieldValue))
                {
                    fieldValue = null;
                }
            }

            return fieldValue;
        }


        protected virtual object GetFilterValue(IDataObject dataObject)
        {
            return Value;
        }


        protected virtual bool Compare(object fieldValue, object filterValue)
        {
            return FilterValueComparer.Compare(fieldValue, Operator, filterValue);
        }


        private bool CheckFilterParameters()
        {
            return SupportedOperators.Contains(Operator);
        }

        #endregion
    }
}
