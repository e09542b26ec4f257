/*
 * Takes a GUID but stores it as the string Value of the base class, and supports only Equal and
 * NotEqual. Field reading and comparison are the base class's.
 */
using System.Collections.Generic;

namespace LorleRix.DomainEntity.Query.ComparisonFilter
{
    public class GuidAsStringComparisonFilter : ComparisonFilterBase<string>
    {
        #region Fields

        private static readonly IEnumerable<ComparisonOperator> _supportedOperators = new[]
        {
            ComparisonOperator.Equal,
            ComparisonOperator.NotEqual
        };

        #endregion


        #region Public properties

        protected override IEnumerable<ComparisonOperator> SupportedOperators
        {
            get { return _supportedOperators; }
        }

        #endregion


        #region Constructor

        /// <summary>
        /// Defaults to null. Clone passes the stored string back into this GUID parameter, so
        /// building the copy converts it again.
        /// </summary>
        public GuidAsStringComparisonFilter(FieldName fieldName, ComparisonOperator comparisonOperator,
            GUID value = null)
            : base(fieldName, comparisonOperator, value)
        {

        }

        #endregion


        #region Public methods

        public override IQueryFilter Clone()
        {
            return new GuidAsStringComparisonFilter(FieldName, Operator, Value);
        }

        #endregion
    }
}
