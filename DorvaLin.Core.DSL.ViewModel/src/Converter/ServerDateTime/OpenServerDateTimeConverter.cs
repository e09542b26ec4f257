/*
 * Converts date-field values between client and server form by shifting them through UTC midnight,
 * looking up each field's DateTimeFormatOption in the object type definitions. The name-based
 * overloads resolve the option and delegate to the option-based ones. Those return the input
 * unchanged when it is null or the option lacks the DateOnly flag, and otherwise call the private
 * DateTime helpers.
 */
using System;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Utils;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Converter.ServerDateTime
{
    public class OpenServerDateTimeConverter : IServerDateTimeConverter
    {
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;

        public OpenServerDateTimeConverter(IObjectTypeDefinitionRepository objectTypeDefinitionRepository)
        {
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
        }

        public DateTime? ConvertFromServerDateTime(ObjectTypeName objectTypeName, FieldName fieldName,
            DateTime? serverDateTime)
        {
            DateTimeFormatOption? dateTimeFormatOption = GetDateTimeFormatOption(objectTypeName, fieldName);
            return ConvertFromServerDateTime(dateTimeFormatOption, serverDateTime);
        }

        public DateTime? ConvertToServerDateTime(ObjectTypeName objectTypeName, FieldName fieldName,
            DateTime? dateTime)
        {
            DateTimeFormatOption? dateTimeFormatOption = GetDateTimeFormatOption(objectTypeName, fieldName);
            return ConvertToServerDateTime(dateTimeFormatOption, dateTime);
        }

        public DateTime? ConvertFromServerDateTime(DateTimeFormatOption? dateTimeFormatOption, DateTime? serverDateTime)
        {
            if (!IsDateField(dateTimeFormatOption) || !serverDateTime.HasValue)
                return serverDateTime;

            return ConvertFromServerDateTime(serverDateTime.Value);
        }

        public DateTime? ConvertToServerDateTime(DateTimeFormatOption? dateTimeFormatOption, DateTime? dateTime)
        {
            if (!IsDateField(dateTimeFormatOption) || !dateTime.HasValue)
                return dateTime;

            return ConvertToServerDateTime(dateTime.Value);
        }

        /// <summary>
        /// Returns null when the object type or the field is unknown, which makes the public
        /// overloads leave the value unchanged.
        /// </summary>
        private DateTimeFormatOption? GetDateTimeFormatOption(ObjectTypeName objectTypeName, FieldName fieldName)
        {
            if (!_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(objectTypeName,
                out IObjectTypeDefinition objectTypeDefinition))
                return null;

            if (!objectTypeDefinition.Fields.TryGetValue(fieldName, out FieldDefinition fieldDefinition))
                return null;

            return fieldDefinition.DateTimeFormatOption;
        }

        private bool IsDateField(DateTimeFormatOption? dateTimeFormatOption)
        {
            if (!dateTimeFormatOption.HasValue)
                return false;

            // A combined date-and-time option also carries the DateOnly flag and is therefore
            // converted too.
            return dateTimeFormatOption.Value.HasFlag(DateTimeFormatOption.DateOnly);
        }

        /// <summary>
        /// Reads the value's date as UTC midnight and expresses it in local time. For example,
        /// 14:30 on some day becomes 02:00 local on that same day in a UTC+2 zone, and 19:00 local
        /// on the day before in a UTC-5 zone.
        /// </summary>
        private DateTime ConvertToServerDateTime(DateTime dateTime)
        {
            var utcDateTime = DateTime.SpecifyKind(dateTime, DateTimeKind.Utc);
            return utcDateTime.Date.ToLocalTime();
        }

        /// <summary>
        /// Reverses the helper above. In a UTC+2 zone, 02:00 local becomes 00:00 UTC, keeps that
        /// date and is marked Local at midnight; in a UTC-5 zone, 19:00 local maps to 00:00 UTC on
        /// the next day. Values that pass the IsAtMidnight check are returned as they are.
        /// </summary>
        private DateTime ConvertFromServerDateTime(DateTime dateTime)
        {
            return dateTime.IsAtMidnight()
                ? dateTime
                : DateTime.SpecifyKind(dateTime.ToUniversalTime().Date, DateTimeKind.Local);
        }
    }
}
