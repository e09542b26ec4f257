/*
 * Rewrites relative date comparisons (today, tomorrow or yesterday, shifted by a day offset) into
 * absolute DateTimeComparisonFilter nodes with server-converted values. Process first asks
 * HasLiteralFilter whether such a comparison exists anywhere in the tree, and leaves the query
 * untouched if none does. Otherwise ProcessQueryFilter rebuilds the cloned tree, recreating every
 * logic node. It hands each literal comparison to ConvertLiteralFilter, which picks the date
 * through CreateDateTimeForLiteral and maps the operator onto whole-day boundaries. Other
 * comparisons are returned as they are.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Query.ComparisonFilter;
using LorleRix.Backend.Rest.Common.Util;
using TDomainEntity = LorleRix.DomainEntity;

namespace LorleRix.Backend.Interface.QueryModifier.Modifiers
{
    public partial class DateLiteralQueryModifier : IQueryModifier
    {
        /// <summary>
        /// Turns each computed local date into the value placed in the filter, per object type and
        /// field.
        /// </summary>
        private readonly TDomainEntity.IServerDateTimeConverter _serverDateTimeConverter;

        public DateLiteralQueryModifier(TDomainEntity.IServerDateTimeConverter serverDateTimeConverter)
        {
            _serverDateTimeConverter = serverDateTimeConverter;
        }

        public void Process(Query query, IList<string> selectedFields, ObjectTypeName objectTypeName)
        {
            // A null filter is neither a literal nor a logic filter, so it also returns here.
            if (!HasLiteralFilter(query.Filter))
            {
                return;
            }
            var filter = query.Filter.Clone();
            query.Filter = ProcessQueryFilter(filter, objectTypeName);
        }

        private bool HasLiteralFilter(IQueryFilter filter)
        {
            if (filter is DateTimeLiteralComparisonFilter)
            {
                return true;
            }

            if ((filter is LogicFilter))
            {
                // Searches nested logic filters to any depth; a logic filter with no children
                // yields false.
                return ((LogicFilter)filter).SubFilters.Any(HasLiteralFilter);
            }
            return false;
        }

        private IQueryFilter ProcessQueryFilter(IQueryFilter filter, ObjectTypeName objectTypeName)
        {
            if (filter is DateTimeLiteralComparisonFilter)
            {
                return ConvertLiteralFilter((DateTimeLiteralComparisonFilter)filter, objectTypeName);
            }
            if (filter is LogicFilter)
            {
                var logicFilter = (LogicFilter)filter;
                // Keeps the logic type and rebuilds every child, so literals at any nesting level
                // are replaced.
                return new LogicFilter(logicFilter.LogicType, logicFilter.SubFilters.Select(subFilter => ProcessQueryFilter(subFilter, objectTypeName)));
            }
            return filter;
        }

        private IQueryFilter ConvertLiteralFilter(DateTimeLiteralComparisonFilter literalFilter, ObjectTypeName objectTypeName)
        {
            // The date starts from local midnight; a fractional offset moves it off midnight.
            var dateTime = CreateDateTimeForLiteral(literalFilter.Value, literalFilter.AdditionalDays);
            switch (literalFilter.Operator)
            {
                // Equal and NotEqual need a whole-day range rather than a single instant, so
                // they get dedicated filters.
                case ComparisonOperator.Equal:
                    return CreateEqualsFilter(dateTime, objectTypeName, literalFilter.FieldName);
                case ComparisonOperator.NotEqual:
                    return CreateNotEqualsFilter(dateTime, objectTypeName, literalFilter.FieldName);
                case ComparisonOperator.LessThan:
                    // Before a day means before its midnight, so the start-of-day value is used
                    // unchanged.
                    return new DateTimeComparisonFilter(literalFilter.FieldName, ComparisonOperator.LessThan, _serverDateTimeConverter.ConvertToServerDateTime(objectTypeName, literalFilter.FieldName, dateTime));
                case ComparisonOperator.LessThanOrEqual:
                    // Less-or-equal a day means before the next midnight, e.g. LessThanOrEqual today at
                    // midnight on the 10th becomes LessThan the 11th.
                    return new DateTimeComparisonFilter(literalFilter.FieldName, ComparisonOperator.LessThan, _serverDateTimeConverter.ConvertToServerDateTime(objectTypeName, literalFilter.FieldName, dateTime.AddDays(1)));
                case ComparisonOperator.GreaterThan:
                    // After a day means from the next midnight, e.g. GreaterThan today on the 10th
                    // becomes GreaterThanOrEqual midnight of the 11th.
                    return new DateTimeComparisonFilter(literalFilter.FieldName, ComparisonOperator.GreaterThanOrEqual, _serverDateTimeConverter.ConvertToServerDateTime(objectTypeName, literalFilter.FieldName, dateTime.AddDays(1)));
                case ComparisonOperator.GreaterThanOrEqual:
                    return new DateTimeComparisonFilter(literalFilter.FieldName, ComparisonOperator.GreaterThanOrEqual, _serverDateTimeConverter.ConvertToServerDateTime(objectTypeName, literalFilter.FieldName, dateTime));
                default:
                    // Operators outside the six handled comparisons throw.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>Creates a Datetime for a current literal. 
        /// </summary>
        /// <param name="dateTimeLiteral">The Datetime Literal</param>
        /// <param name="additionalDays">Represents the time angle which is added to the calculated date </param>
        /// <returns>Datetime for regarding literal.</returns>
        private DateTime CreateDateTimeForLiteral(DateTimeLiteral dateTimeLiteral, double additionalDays)
        {
            switch (dateTimeLiteral)
            {
                case DateTimeLiteral.Today:
                    return DateTime.Today.AddDays(additionalDays);
                case DateTimeLiteral.Tomorrow:
                    // Pre-increment changes only the local copy of the offset, e.g. Tomorrow with
                    // an offset of 2 gives today plus 3 days.
                    return DateTime.Today.AddDays(++additionalDays);
                case DateTimeLiteral.Yesterday:
                    // Yesterday with an offset of 0 gives today minus one day.
                    return DateTime.Today.AddDays(--additionalDays);
                default:
                    throw new ArgumentOutOfRangeException("dateTimeLiteral", dateTimeLiteral, null);
            }
        }
    }
}
