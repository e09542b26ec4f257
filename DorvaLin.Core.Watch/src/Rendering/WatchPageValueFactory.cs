/*
 * Converts a core field into a watch page value. Date-time fields are sent unformatted as UTC
 * ticks, tagged as time, date or date-time according to the field's format flags. Other field
 * types carry their display text. A missing field, definition or field type gives null.
 */
using System;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Watch.Content.PageValue;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Watch.Rendering
{
    public class WatchPageValueFactory : IWatchPageValueFactory
    {
        public WatchPageValue CreatePageValue(ICoreField coreField)
        {
            // Because of the null-conditional chain, a null field, a null definition or a null
            // field type all reach `case null`.
            switch (coreField?.Definition?.FieldType)
            {
                case null:
                    return null;
                case DSL.Model.Data.FieldType.DateTime:
                    return CreateDateTimePageValue(coreField);
                default:
                    return new FormattedWatchPageValue(coreField.DisplayValue);
            }
        }

        private WatchPageValue CreateDateTimePageValue(ICoreField coreField)
        {
            var dateTime = coreField.GetValue<DateTime?>();

            // An empty date value gives no page value rather than a blank one.
            if (!dateTime.HasValue)
            {
                return null;
            }

            var dateTimeFormatOption = coreField.Definition.DateTimeFormatOption;
            // The value is converted to UTC before its ticks are taken, so the number does not
            // depend on the server's time zone.
            var serializedValue = (object)dateTime.Value.ToUniversalTime().Ticks;

            // TimeOnly is tested before DateOnly, so a field with both flags is sent as a time.
            if ((dateTimeFormatOption & DateTimeFormatOption.TimeOnly) != 0)
            {
                return new UnformattedWatchPageValue(serializedValue, UnformattedWatchPageValueType.Time);
            }

            if ((dateTimeFormatOption & DateTimeFormatOption.DateOnly) != 0)
            {
                return new UnformattedWatchPageValue(serializedValue, UnformattedWatchPageValueType.Date);
            }

            // When neither flag is set, the full date and time is sent.
            return new UnformattedWatchPageValue(serializedValue, UnformattedWatchPageValueType.DateTime);
        }
    }
}
