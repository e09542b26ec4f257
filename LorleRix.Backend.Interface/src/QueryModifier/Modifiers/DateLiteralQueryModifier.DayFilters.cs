using System;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Query.ComparisonFilter;

namespace LorleRix.Backend.Interface.QueryModifier.Modifiers
{
    /// <summary>
    /// The whole-day filters of the date literal modifier: a day is the range from its midnight
    /// up to (not including) the next one, both bounds in the server's time of the field.
    /// </summary>
    public partial class DateLiteralQueryModifier
    {
        private IQueryFilter CreateEqualsFilter(DateTime dateTime, ObjectTypeName objectTypeName, FieldName fieldName)
        {
            return new LogicFilter(LogicFilterType.And,
                new DateTimeComparisonFilter(fieldName, ComparisonOperator.GreaterThanOrEqual, _serverDateTimeConverter.ConvertToServerDateTime(objectTypeName, fieldName, dateTime)),
                new DateTimeComparisonFilter(fieldName, ComparisonOperator.LessThan, _serverDateTimeConverter.ConvertToServerDateTime(objectTypeName, fieldName, dateTime.AddDays(1))));
        }

        private IQueryFilter CreateNotEqualsFilter(DateTime dateTime, ObjectTypeName objectTypeName, FieldName fieldName)
        {
            return new LogicFilter(LogicFilterType.Or,
                new DateTimeComparisonFilter(fieldName, ComparisonOperator.LessThan, _serverDateTimeConverter.ConvertToServerDateTime(objectTypeName, fieldName, dateTime)),
                new DateTimeComparisonFilter(fieldName, ComparisonOperator.GreaterThanOrEqual, _serverDateTimeConverter.ConvertToServerDateTime(objectTypeName, fieldName, dateTime.AddDays(1))));
        }
    }
}
