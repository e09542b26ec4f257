using System;
using DorvaLin.Core.Base.Utils;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;
using VelreRa.Util;

namespace DorvaLin.Core.Framework.Data
{
    /// <summary>
    /// Converts field values between stored form and in-app form, correcting date-only and
    /// time-only values so they keep their calendar day or clock time across time zones.
    /// </summary>
    internal static class DataObjectValueConverter
    {
        /// <summary>
        /// Fixed base date for time-only values: only the time of day carries meaning, so every
        /// time-only value shares this date. A new instance is built on each access.
        /// </summary>
        private static DateTime TimeOnlyOriginDate => new DateTime(1899, 12, 30, 0, 0, 0, DateTimeKind.Local);

        public static TValueType UnwrapValue<TValueType>(object wrappedObjectValue, IFieldDefinition fieldDefinition)
        {
            // A list value on a field not declared as an array cannot be shaped into a single
            // value, so the type's default is returned.
            if (wrappedObjectValue is ArrayFieldValueList && !fieldDefinition.IsArray)
            {
                return default(TValueType);
            }

            // When object is requested the raw stored value is handed back with no date-only or
            // time-only correction.
            if (typeof(TValueType) == typeof(object))
            {
                return (TValueType)wrappedObjectValue;
            }

            TValueType result;
            if (!wrappedObjectValue.TryGetObjectValue(out result))
            {
                result = default(TValueType);
                // Numeric field types accept any stored numeric representation and convert it to
                // the requested type; every other stored type falls back to the default.
                if (fieldDefinition?.FieldType == FieldType.Decimal || 
                    fieldDefinition?.FieldType == FieldType.Int ||
                    fieldDefinition?.FieldType == FieldType.Long ||
                    fieldDefinition?.FieldType == FieldType.Currency ||
                    fieldDefinition?.FieldType == FieldType.Decimal)
                {
                    if (wrappedObjectValue is int || wrappedObjectValue is long || wrappedObjectValue is decimal || wrappedObjectValue is double)
                    {
                        result = wrappedObjectValue.ConvertObjectValue<TValueType>();
                    }
                }
                else if (fieldDefinition?.FieldType == FieldType.String || fieldDefinition?.FieldType == FieldType.Text)
                {
                    // Text fields may hold a GUID as a string or a GUID value; both directions are
                    // converted. A string that fails to parse leaves the default.
                    if (typeof(TValueType) == typeof(GUID) && wrappedObjectValue is string guidString)
                    {
                        if (GUID.TryParse(guidString, out var guid))
                        {
                            result = (TValueType)(object)guid;
                        }
                    }

                    if (typeof(TValueType) == typeof(string) && wrappedObjectValue is GUID guid1)
                    {
                        result = (TValueType)(object)guid1.ToString();
                    }
                }
            }
            else
            {
                // Date corrections run only after a successful typed read and only for DateTime
                // fields. If both date-only and time-only flags are set, date-only takes
                // precedence.
                if (result != null && fieldDefinition?.FieldType == FieldType.DateTime)
                {
                    if (HasDateTimeFormatOption(fieldDefinition, DateTimeFormatOption.DateOnly))
                    {
                        return (TValueType)(object)UnwrapDateOnlyValue((DateTime)(object)result);
                    }

                    if (HasDateTimeFormatOption(fieldDefinition, DateTimeFormatOption.TimeOnly))
                    {
                        return (TValueType)(object)UnwrapTimeOnlyValue((DateTime)(object)result);
                    }
                }
            }

            return result;
        }

        public static object WrapValue<TValueType>(TValueType value, IFieldDefinition fieldDefinition)
        {
            if (value != null)
            {
                // Mirrors the read path: date-only is checked before time-only, so the two
                // corrections pair up on a round trip.
                if (fieldDefinition?.FieldType == FieldType.DateTime)
                {
                    if (HasDateTimeFormatOption(fieldDefinition, DateTimeFormatOption.DateOnly))
                    {
                        return WrapDateOnlyValue((DateTime) (object) value);
                    }
                    
                    if (HasDateTimeFormatOption(fieldDefinition, DateTimeFormatOption.TimeOnly))
                    {
                        return WrapTimeOnlyValue((DateTime) (object) value);
                    }
                }

                // String fields whose maximum length equals the hex GUID length store the
                // hexadecimal form; all other GUID fields store the standard string form.
                if (typeof(TValueType) == typeof(GUID))
                {
                    // Only for RELATIONSHIPSTRING we write hex.
                    if (fieldDefinition?.FieldType == FieldType.String &&
                        (fieldDefinition.MaximumLength == GUID.Null.AsHexadecimal.Length))
                    {
                        return ((GUID)(object)value).AsHexadecimal;
                    }
                    return ((GUID)(object)value).ToString();
                }
            }

            return value;
        }

        /// <summary>
        /// Mutable definitions are unwrapped so the format options come from the underlying
        /// definition. A null definition, or a null wrapped definition, reports no option.
        /// </summary>
        private static bool HasDateTimeFormatOption(IFieldDefinition fieldDefinition, DateTimeFormatOption option)
        {
            if (fieldDefinition is MutableFieldDefinition mutableFieldDefinition)
            {
                fieldDefinition = mutableFieldDefinition.WrappedFieldDefinition;
            }

            if (fieldDefinition == null)
            {
                return false;
            }

            return fieldDefinition.DateTimeFormatOption.HasFlag(option);
        }

        /// <summary>
        ///     If the date-only-value is brought into our local time-zone it's possible that is might not necessarily represent
        ///     the same calendar day as it were in its original time-zone.
        ///     Date-only values are always expected to be sent unaltered and with their original timezone
        ///     (which may or may not be local).
        /// </summary>
        /// <param name="dateTime">The date time.</param>
        /// <returns>Date time.</returns>
        private static DateTime UnwrapDateOnlyValue(DateTime dateTime)
        {
            // Values already at midnight are treated as carrying the intended day and are kept as
            // they are. Other values take their UTC calendar date; for example, 23:00 local at
            // UTC+1 becomes the same day at 00:00, marked local.
            if (DateTimeUtils.IsAtMidnight(dateTime))
            {
                return dateTime;
            }
            return DateTime.SpecifyKind(dateTime.ToUniversalTime().Date, DateTimeKind.Local);
        }

        /// <summary>
        ///     If the date-only field is to be set to a date that isn't on our local side of the timezone then we
        ///     need to ensure that it is moved in time so that it remains on the proper day once we have applied our local
        ///     timezone.
        /// </summary>
        /// <param name="dateTime">The date time.</param>
        /// <returns>Date time.</returns>
        private static DateTime WrapDateOnlyValue(DateTime dateTime)
        {
            // The date part is treated as UTC midnight and shifted into local time, so reading it
            // back through the UTC date gives the same day; at UTC+2, the 5th becomes the 5th
            // 02:00 local.
            var unspecifiedKindDateTime = DateTime.SpecifyKind(dateTime, DateTimeKind.Utc);
            return unspecifiedKindDateTime.Date.ToLocalTime();
        }

        /// <summary>
        ///     For time-only values we explicitly don't--as exception from our normal rule--do any timezone corrections,
        ///     in other words: if the server value is 10:00 UTC then that is what we use on the client side, but on that
        ///     side we
        ///     do however convert it into our local time value, based on the local time in the server side timezone.
        ///     Example:
        ///     The server is using the timezone Asia/Tokyo, The server's time for the time value is 10:00, which is also
        ///     the server's local time.
        ///     The client is using the timezone CET which is currently 1 hour behind Asia/Tokyo (+1), so to convert 10:00
        ///     into local time its must be adjusted +1 so that it becomes 11:00.
        /// </summary>
        /// <param name="dateTime">Date time.</param>
        /// <returns>Local time-part of the given value.</returns>
        private static DateTime UnwrapTimeOnlyValue(DateTime dateTime)
        {
            // Only the UTC time of day is kept, placed on the fixed base date; the calendar date
            // of the input is discarded.
            var unspecifiedKindDateTime = dateTime.ToUniversalTime().TimeOfDay;
            return TimeOnlyOriginDate.Add(unspecifiedKindDateTime);
        }

        private static DateTime WrapTimeOnlyValue(DateTime dateTime)
        {
            // The base date is read as UTC midnight and converted to local time, then the
            // wall-clock time is added. At UTC+1 this gives 01:00 on the base date plus the time
            // of day.
            var unspecifiedKindDateTime = DateTime.SpecifyKind(TimeOnlyOriginDate, DateTimeKind.Utc);
            unspecifiedKindDateTime = unspecifiedKindDateTime.ToLocalTime();

            return unspecifiedKindDateTime.Add(dateTime.TimeOfDay);
        }
    }
}
