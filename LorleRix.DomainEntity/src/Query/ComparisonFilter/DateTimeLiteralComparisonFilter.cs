/*
 * Compares a field with a DateTimeLiteral using equality and ordering operators, and also carries
 * a number of extra days.
 */
using System.Collections.Generic;

namespace LorleRix.DomainEntity.Query.ComparisonFilter
{
	public class DateTimeLiteralComparisonFilter : ComparisonFilterBase<DateTimeLiteral>
	{
		#region Fields

		private static readonly IEnumerable<ComparisonOperator> _supportedOperators = new[]
		{
			ComparisonOperator.Equal,
			ComparisonOperator.NotEqual,
			ComparisonOperator.LessThan,
			ComparisonOperator.LessThanOrEqual,
			ComparisonOperator.GreaterThan,
			ComparisonOperator.GreaterThanOrEqual
		};

		#endregion


		#region Public properties

	    /// <summary>
	    /// Defaults to 0 and is handed to the copy in Clone. IsSatisfiedBy here compares only the
	    /// field and Value, through the base class.
	    /// </summary>
	    public double AdditionalDays { get; private set; }

		protected override IEnumerable<ComparisonOperator> SupportedOperators
		{
			get { return _supportedOperators; }
		}

		#endregion


		#region Constructor

		public DateTimeLiteralComparisonFilter(FieldName fieldName, ComparisonOperator comparisonOperator,
			DateTimeLiteral value, double additionalDays = 0)
			: base(fieldName, comparisonOperator, value)
		{
		    // This is set after the base constructor's operator check, so it cannot take part in
		    // that check.
		    AdditionalDays = additionalDays;
		}

		#endregion


		#region Public methods

		public override IQueryFilter Clone()
		{
			return new DateTimeLiteralComparisonFilter(FieldName, Operator, Value, AdditionalDays);
		}

		#endregion
	}
}
