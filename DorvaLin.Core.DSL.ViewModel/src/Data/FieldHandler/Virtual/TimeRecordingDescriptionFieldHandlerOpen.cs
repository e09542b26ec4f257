/*
 * Computes the default description of time records on the Open backend: the long start date joined
 * by a comma to the display value of the first activity type. Records marked duration-only show
 * the start as a date without time, while others show the full date and time. Empty parts are
 * dropped, so a record with neither a start nor an activity type gets an empty string.
 */
using System;
using System.Linq;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Formatting.Date;
using DorvaLin.Core.Framework.Data.ValueType;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    [VirtualFieldHandler(Backend = XrmBackend.Open)]
    public class TimeRecordingDescriptionFieldHandlerOpen : ComputedFieldHandler<string>
    {
        private readonly IDateFormatter _dateFormatter;

        public override ObjectTypeName ObjectTypeName => ObjectTypeNames.TimeRecord;
        public override FieldName FieldName => FieldNames.DefaultDescription;

        public override DependentDataReferences Dependencies { get; } = DependentDataReferences.WithFields(
            FieldNames.TimeRecord.Start,
            FieldNames.TimeRecord.ActivityType,
            FieldNames.TimeRecord.DurationOnly);

        public TimeRecordingDescriptionFieldHandlerOpen(IDateFormatter dateFormatter)
        {
            _dateFormatter = dateFormatter;
        }

        public override void ExtendFieldDefinition(FieldDefinition fieldDefinition, ObjectTypeDefinition objectTypeDefinition)
        {
            fieldDefinition.DisplayName = Strings.FieldTitleDescription;
        }

        protected override string GetValue(IDataObject dataObject, IDependentFields dependentFields)
        {
            var dateTimeValue = dependentFields.GetValue<DateTime?>(FieldNames.TimeRecord.Start);
            // A null duration-only flag counts as false, so the full date and time are shown.
            var durationOnly = dependentFields.GetValue<bool?>(FieldNames.TimeRecord.DurationOnly) == true;
            var formattedDateValue = GetFormattedDateString(dateTimeValue, durationOnly);
            // A missing step anywhere in the chain yields an empty string instead of null.
            var formattedActivityTypeValue =
                dependentFields.GetValue<ISuggestedValue>(FieldNames.TimeRecord.ActivityType)?.Values?.FirstOrDefault()?.GetDisplayValue<string>()
                    ?? string.Empty;

            // For example, with a start but no activity type the result is only the formatted
            // date, with no trailing comma.
            return string.Join(
                ", ",
                new[] { formattedDateValue, formattedActivityTypeValue }
                    .Where(x => !string.IsNullOrEmpty(x)));
        }

        private string GetFormattedDateString(DateTime? startDate, bool durationOnly)
        {
            // A null start skips the formatter and gives an empty part.
            return !startDate.HasValue
                ? string.Empty
                : _dateFormatter.FormatDateTime(
                    startDate,
                    durationOnly ? DateTimeFormatOption.DateOnly : DateTimeFormatOption.Complete,
                    DateTimeFormatLength.Long,
                    true);
        }
    }
}
