/*
 * Matches objects whose field holds one of a set of GUIDs, with In as the only allowed operator.
 * The field is expected as a string, which is parsed into a GUID and looked up in Value, so the
 * generic comparer is not used.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorleRix.DomainEntity.Query.ComparisonFilter
{
    public class GuidsComparisonFilter : ComparisonFilterBase<IEnumerable<GUID>>
    {
        #region Fields

        private static readonly IEnumerable<ComparisonOperator> _supportedOperators = new[]
        {
            ComparisonOperator.In
        };

        #endregion


        #region Public properties

        protected override IEnumerable<ComparisonOperator> SupportedOperators
        {
            get { return _supportedOperators; }
        }

        #endregion


        #region Constructor

        public GuidsComparisonFilter(FieldName fieldName, ComparisonOperator comparisonOperator, IEnumerable<GUID> guids)
            : base(fieldName, comparisonOperator, guids)
        {

        }

        #endregion


        #region Protected methods

        protected override bool Compare(object fieldValue, object filterValue)
        {
            GUID fieldGuidValue;
            // A field that is not a string reaches the GUID constructor as null. Failures it
            // reports as ArgumentNullException or InvalidOperationException count as no match
            // instead of failing the query.
            try
            {
                fieldGuidValue = new GUID(fieldValue as string);
            }
            catch (ArgumentNullException)
            {
                return false;
            }
            catch (InvalidOperationException)
            {
                return false;
            }

            return Value.Contains(fieldGuidValue);
        }

        #endregion


        #region Public methods

        public override IQueryFilter Clone()
        {
            // Copies the GUIDs into a new list so the clone does not share the original sequence.
            return new GuidsComparisonFilter(FieldName, Operator, new List<GUID>(Value));
        }

        #endregion
    }
}
