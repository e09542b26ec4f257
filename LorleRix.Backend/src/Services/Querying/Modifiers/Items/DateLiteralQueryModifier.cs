/*
 * Turns each date-literal comparison (today, tomorrow or yesterday, plus an offset in days) into
 * concrete date-time comparisons over whole days, for any object type the session metadata knows.
 * The shared visiting base finds the literal filters in the tree and swaps in what
 * ConvertLiteralFilter returns. The literal is first resolved to a start-of-day instant, and the
 * operator is then mapped onto the half-open range from that instant to one day later.
 */
using LorleRix.Backend.Session;
using LorleRix.Backend.Session.Metadata;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Query.ComparisonFilter;
using System;

namespace LorleRix.Backend.Services.Querying.Modifiers.Items
{
    public class DateLiteralQueryModifier : FilterVisitingQueryModifierBase<DateTimeLiteralComparisonFilter>
    {
        public DateLiteralQueryModifier(IBackendSession backendSession) : base(backendSession) { }

        /// <summary>
        /// Every literal filter is converted, whatever the object type's metadata holds.
        /// </summary>
        protected override bool ShouldProcessFilter(DateTimeLiteralComparisonFilter filter, BackendObjectTypeMetadata objectTypeMetadata)
        {
            return true;
        }

        protected override IQueryFilter ProcessFilter(DateTimeLiteralComparisonFilter filter, BackendObjectTypeMetadata objectTypeMetadata)
        {
            return ConvertLiteralFilter(filter);
        }
        
        /// <summary>
        /// Example with S as the start of day D: Equal gives S &lt;= x &lt; S + 1 day,
        /// LessThanOrEqual gives x &lt; S + 1 day, and GreaterThan gives x &gt;= S + 1 day, so any
        /// time later on day D still counts as day D.
        /// </summary>
        private IQueryFilter ConvertLiteralFilter(DateTimeLiteralComparisonFilter literalFilter)
        {
            var dateTime = CreateDateTimeForLiteral(literalFilter.Value, literalFilter.AdditionalDays);

            switch (literalFilter.Operator)
            {
                case ComparisonOperator.Equal:
                    {
                        return CreateEqualsFilter(dateTime, literalFilter.FieldName);
                    }
                case ComparisonOperator.NotEqual:
                    {
                        return CreateNotEqualsFilter(dateTime, literalFilter.FieldName);
                    }
                case ComparisonOperator.LessThan:
                    {
                        return new DateTimeComparisonFilter(literalFilter.FieldName, ComparisonOperator.LessThan, dateTime);
                    }
                case ComparisonOperator.LessThanOrEqual:
                    {
                        return new DateTimeComparisonFilter(literalFilter.FieldName, ComparisonOperator.LessThan, dateTime.AddDays(1));
                    }
                case ComparisonOperator.GreaterThan:
                    {
                        return new DateTimeComparisonFilter(literalFilter.FieldName, ComparisonOperator.GreaterThanOrEqual, dateTime.AddDays(1));
                    }
                case ComparisonOperator.GreaterThanOrEqual:
                    {
                        return new DateTimeComparisonFilter(literalFilter.FieldName, ComparisonOperator.GreaterThanOrEqual, dateTime);
                    }
                default:
                    // An operator outside the six handled here raises an exception rather than
                    // leaving the literal filter in place.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// The result starts from DateTime.Today, the local date at midnight, so a fractional
        /// additionalDays moves it off midnight. Example: Tomorrow with additionalDays 2 yields
        /// Today plus 3 days, and Yesterday with 2 yields Today plus 1 day.
        /// </summary>
        private DateTime CreateDateTimeForLiteral(DateTimeLiteral dateTimeLiteral, double additionalDays)
        {
            switch (dateTimeLiteral)
            {
                case DateTimeLiteral.Today:
                    {
                        return DateTime.Today.AddDays(additionalDays);
                    }
                case DateTimeLiteral.Tomorrow:
                    {
                        // The pre-increment only changes the local parameter and makes the offset
                        // one day larger before it is added.
                        return DateTime.Today.AddDays(++additionalDays);
                    }
                case DateTimeLiteral.Yesterday:
                    {
                        return DateTime.Today.AddDays(--additionalDays);
                    }
                default:
                    throw new ArgumentOutOfRangeException(nameof(dateTimeLiteral), dateTimeLiteral, null);
            }
        }

        /// <summary>
        /// Equality to a day means the half-open range from the start of that day up to, but not
        /// including, the start of the next day, joined by And.
        /// </summary>
        private IQueryFilter CreateEqualsFilter(DateTime dateTimeValue, FieldName fieldName)
        {
            var lowerBoundValue = dateTimeValue;
            var upperBoundValue = dateTimeValue.AddDays(1);

            return new LogicFilter(LogicFilterType.And,
                new DateTimeComparisonFilter(fieldName, ComparisonOperator.GreaterThanOrEqual, lowerBoundValue),
                new DateTimeComparisonFilter(fieldName, ComparisonOperator.LessThan, upperBoundValue));
        }

        /// <summary>
        /// This is the complement of the equality range: before the day's start, or at or after the
        /// next day's start, joined by Or.
        /// </summary>
        private IQueryFilter CreateNotEqualsFilter(DateTime dateTimeValue, FieldName fieldName)
        {
            var lowerBoundValue = dateTimeValue;
            var upperBoundValue = dateTimeValue.AddDays(1);

            return new LogicFilter(LogicFilterType.Or,
                new DateTimeComparisonFilter(fieldName, ComparisonOperator.LessThan, lowerBoundValue),
                new DateTimeComparisonFilter(fieldName, ComparisonOperator.GreaterThanOrEqual, upperBoundValue));
        }
    }
}
