/*
 * Implements the server date-time conversion as a pass-through: all four overloads return their
 * input unchanged, null included, and ignore the object type, field name and format option, so no
 * date shift is applied in either direction.
 */
using System;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Converter.ServerDateTime
{
    public class GwServerDateTimeConverter : IServerDateTimeConverter
    {
        public DateTime? ConvertFromServerDateTime(ObjectTypeName objectTypeName, FieldName fieldName,
            DateTime? serverDateTime)
        {
            return serverDateTime;
        }

        public DateTime? ConvertFromServerDateTime(DateTimeFormatOption? dateTimeFormatOption, DateTime? serverDateTime)
        {
            return serverDateTime;
        }

        public DateTime? ConvertToServerDateTime(ObjectTypeName objectTypeName, FieldName fieldName,
            DateTime? dateTime)
        {
            return dateTime;
        }

        public DateTime? ConvertToServerDateTime(DateTimeFormatOption? dateTimeFormatOption, DateTime? dateTime)
        {
            return dateTime;
        }
    }
}
