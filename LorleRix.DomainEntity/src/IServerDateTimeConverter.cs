/*
 * Declares paired nullable DateTime conversions to and from server time. Each selects its format
 * either by object type and field name or by an explicit nullable format option.
 */
using System;

namespace LorleRix.DomainEntity
{
    public interface IServerDateTimeConverter
    {
        DateTime? ConvertFromServerDateTime(ObjectTypeName objectTypeName, FieldName fieldName, DateTime? serverDateTime);
        DateTime? ConvertFromServerDateTime(DateTimeFormatOption? dateTimeFormatOption, DateTime? serverDateTime);
        DateTime? ConvertToServerDateTime(ObjectTypeName objectTypeName, FieldName fieldName, DateTime? dateTime);
        DateTime? ConvertToServerDateTime(DateTimeFormatOption? dateTimeFormatOption, DateTime? dateTime);
    }
}
