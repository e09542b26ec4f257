using System;
using DorvaLin.Core.Framework.Data.Formatting.Date;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;

// ReSharper disable once CheckNamespace
namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    /// <summary>
    /// Field handler which transforms the start time into a date only string for display in time entries which are only entered per date and not per time.
    /// </summary>
    [VirtualFieldHandler(Backend = XrmBackend.Open)]
    public class TimeRecordingDurationOnlyDateFieldHandlerOpen : ComputedFieldHandler<string>
    {
        /// <summary>
        /// Date formatter
        /// </summary>
        private readonly IDateFormatter _dateFormatter;

        /// <inheritdoc />
        public override ObjectTypeName ObjectTypeName => ObjectTypeNames.TimeRecord;

        /// <inheritdoc />
        public override FieldName FieldName => FieldNames.TimeRecord.DurationOnlyDate;
        
        /// <inheritdoc />
        public override DependentDataReferences Dependencies { get; } = DependentDataReferences.WithFields(FieldNames.TimeRecord.Start);

        /// <summary>
    /// Constructor.
    /// </summary>
    public TimeRecordingDurationOnlyDateFieldHandlerOpen(IDateFormatter dateFormatter)
        {
            this._dateFormatter = dateFormatter;
        }

        /// <inheritdoc />
        protected override string GetValue(IDataObject dataObject, IDependentFields dependentFields)
        {
            // Start is the only declared dependency, so this value is recomputed whenever Start
            // changes.
            var startTime = dependentFields.GetValue<DateTime?>(FieldNames.TimeRecord.Start);

            // A time entry without a start yields an empty string rather than a formatted default
            // date.
            if (!startTime.HasValue)
                return string.Empty;

            // Only the formatter decides how the date appears; the trailing true flag and the
            // format options are passed through unchanged.
            return this._dateFormatter.FormatDateTime(startTime.Value, DateTimeFormatOption.DateOnly, DateTimeFormatLength.Short, true);
        }
    }
}
