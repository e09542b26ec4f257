/*
 * Fills a new time record with the session owner's name and GUID, zero chargeable time, and start
 * and end times rounded to a 15-minute span. When the record is created under an ancestor, the
 * keyword, times, activity type and parent GUID come from the direct ancestor; otherwise a
 * TimeRecordInitializationParameter may supply a start. If neither path leaves a start or an end,
 * the start comes from the backend: the end of the last time record, else the start of work time,
 * else now. The recorded time is then derived from start and end.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Util;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Base.Utils;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Data.ValueType;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.Default;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.Parameters;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.DSL.ViewModel.Data.Initializer.TortaVel
{
    public class TortaVelTimeRecordObjectInitializer : ObjectTypeInitializerBase
    {
        const int DEFAULT_MINUTE_GRANULARITY = 15;

        private readonly ISession _session;
        private readonly IDateTimeInfoProvider _dateTimeInfoProvider;
        private readonly IBackend _backend;


        /// <summary>
        /// Every rounding step and every default duration in this class uses this 15-minute span.
        /// </summary>
        private readonly TimeSpan _realTimeGranularitySpan = TimeSpan.FromMinutes(DEFAULT_MINUTE_GRANULARITY);

        public TortaVelTimeRecordObjectInitializer(ISession session, IDateTimeInfoProvider dateTimeInfoProvider,
            IBackend backend)
        {
            _session = session;
            _dateTimeInfoProvider = dateTimeInfoProvider;
            _backend = backend;
        }

        /// <summary>
        /// Custom parameters are consulted only when there is no ancestor, so an ancestor always
        /// takes precedence.
        /// </summary>
        protected override async Task SetDefaultValuesAsync(ICoreDataObject coreDataObject,
            IDataObjectInitializationParameters initializationParameters)
        {
            this.CheckRightAndSetValue(coreDataObject, FieldNames.TimeRecord.UserName, _session.Owner.DisplayName);

            this.CheckRightAndSetValue(coreDataObject, FieldNames.TimeRecord.UserGuid, _session.Owner.Guid);

            this.CheckRightAndSetValue(coreDataObject, FieldNames.TimeRecord.ChargeableTime, decimal.Zero);


            var ancestorDataObjectsCollection = initializationParameters.AncestorDataObjects;
            // A null collection and one without ancestors are handled the same way.
            if (ancestorDataObjectsCollection != null && ancestorDataObjectsCollection.HasAncestors)
            {
                var ancestorDataObject = initializationParameters.AncestorDataObjects.DirectAncestor;

                InitializeKeywordFromParent(coreDataObject, ancestorDataObject);

                // Only Appointment and PhoneCall ancestors set times here; for any other ancestor
                // type the times stay empty and the default path below fills them.
                InitializeTimeFromParent(coreDataObject, ancestorDataObject);

                InitializeActivityTypeFromParent(coreDataObject, ancestorDataObject);

                InitializeParentInformation(coreDataObject, ancestorDataObject);
            }
            else if (
                initializationParameters.TryGetCustomParameter<TimeRecordInitializationParameter>(out var timeRecordParameter))
            {
                // A parameter without a Start sets nothing, so the default path below still runs.
                if (timeRecordParameter.Start != null)
                {
                    InitializeDateFromParameter(coreDataObject, timeRecordParameter.Start.Value);
                }
            }

            // The values are read back from the object instead of from local variables, so this
            // covers every branch above, including branches that set nothing.
            var start = coreDataObject[FieldNames.TimeRecord.Start].GetValue<DateTime?>();
            var end = coreDataObject[FieldNames.TimeRecord.End].GetValue<DateTime?>();

            // The default path is taken only when both values are empty; if just one is set, the
            // recorded time is skipped because CalculateAndSetRecordedTime needs both.
            if (start == null && end == null)
            {
                await InitializeDateFromDefaultAsync(coreDataObject);
            }
            else
            {
                CalculateAndSetRecordedTime(coreDataObject, start, end);
            }
        }

        /// <summary>
        /// The given start is rounded to the span and the end is one span later; for example, a
        /// rounded start of 10:15 gives an end of 10:30.
        /// </summary>
        private void InitializeDateFromParameter(ICoreDataObject coreDataObject, DateTime start)
        {
            start = start.Round(_realTimeGranularitySpan);

            var end = start + _realTimeGranularitySpan;

            this.CheckRightAndSetValue(coreDataObject, FieldNames.TimeRecord.Start, start);

            this.CheckRightAndSetValue(coreDataObject, FieldNames.TimeRecord.End, end);
        }

        private async Task InitializeDateFromDefaultAsync(ICoreDataObject coreDataObject)
        {
            var now = _dateTimeInfoProvider.Now;

            var lastEnd = await TimeRecordUtilOpen.GetEndDateOfLastTimeRecordAfterAsync(
                    _session, _backend, coreDataObject.ObjectTypeDefinition, _dateTimeInfoProvider.Now);

            // The ?? operator groups to the right, so the work-time query runs only when no last
            // end was found, and now is used only when both lookups return null.
            var start = lastEnd ?? await
                            TimeRecordUtilOpen
                                .GetStartOfWorkTimeAsync(_backend, _session.Owner.Guid, _dateTimeInfoProvider.Now) ?? now;

            start = start.Round(_realTimeGranularitySpan);

            var end = start + _realTimeGranularitySpan;

            this.CheckRightAndSetValue(coreDataObject, FieldNames.TimeRecord.Start, start);

            this.CheckRightAndSetValue(coreDataObject, FieldNames.TimeRecord.End, end);

            // The caller's else-branch is skipped on this path, so the recorded time has to be
            // computed here.
            CalculateAndSetRecordedTime(coreDataObject, start, end);
        }

        private void CalculateAndSetRecordedTime(ICoreDataObject coreDataObject, DateTime? start, DateTime? end)
        {
            if (start == null || end == null)
            {
                return;
            }

            // The recorded time is stored in days: a 15-minute record gives 15 / 1440 ≈ 0.0104.
            var recordedTime = (end - start)!.Value.TotalDays;
            this.CheckRightAndSetValue(coreDataObject, FieldNames.TimeRecord.RecordedTime, recordedTime);
        }

        private void InitializeKeywordFromParent(ICoreDataObject coreDataObject, ICoreDataObject ancestorDataObject)
        {
            // Address ancestors supply the keyword through AddressUtil.GetAddressInfo, and every
            // other type uses its own Keyword field. A null result is stored as an empty string.
            var keyword = ancestorDataObject.ObjectTypeName == ObjectTypeNames.Address
                ? AddressUtil.GetAddressInfo(ancestorDataObject)
                : ancestorDataObject[FieldNames.Keyword].GetValue<string>();

            this.CheckRightAndSetValue(coreDataObject, FieldNames.Keyword, keyword ?? string.Empty);
        }

        private void InitializeTimeFromParent(ICoreDataObject coreDataObject, ICoreDataObject ancestorDataObject)
        {
            // A missing ancestor start falls back to now rounded to the span, and a missing end
            // falls back to start plus one span; for example, a rounded start of 09:00 with no end
            // gives an end of 09:15.
            if (ancestorDataObject.ObjectTypeName == ObjectTypeNames.Appointment)
            {
                var start = ancestorDataObject[FieldNames.Appointment.Start].GetValue<DateTime?>();
                start = start?.Round(_realTimeGranularitySpan) ??
                        _dateTimeInfoProvider.Now.Round(_realTimeGranularitySpan);

                var end = ancestorDataObject[FieldNames.Appointment.End].GetValue<DateTime?>();
                end = end?.Round(_realTimeGranularitySpan) ?? start + _realTimeGranularitySpan;


                this.CheckRightAndSetValue(coreDataObject, FieldNames.TimeRecord.Start, start!.Value);
                this.CheckRightAndSetValue(coreDataObject, FieldNames.TimeRecord.End, end!.Value);
            }
            else if (ancestorDataObject.ObjectTypeName == ObjectTypeNames.PhoneCall)
            {
                // Follows the same rules as the appointment branch, using the phone call's own
                // start and end fields.
                var start = ancestorDataObject[FieldNames.PhoneCall.Start].GetValue<DateTime?>();
                start = start?.Round(_realTimeGranularitySpan) ??
                        _dateTimeInfoProvider.Now.Round(_realTimeGranularitySpan);

                var end = ancestorDataObject[FieldNames.PhoneCall.End].GetValue<DateTime?>();
                end = end?.Round(_realTimeGranularitySpan) ?? start + _realTimeGranularitySpan;

                this.CheckRightAndSetValue(coreDataObject, FieldNames.TimeRecord.Start, start!.Value);
                this.CheckRightAndSetValue(coreDataObject, FieldNames.TimeRecord.End, end!.Value);
            }
        }

        private void InitializeActivityTypeFromParent(ICoreDataObject coreDataObject, ICoreDataObject ancestorDataObject)
        {
            // The activity type is matched by its display text: the display value of the first
            // value in the ancestor's selection is looked up among the time record's possible
            // values. Only Appointment and Task ancestors are handled.
            if (ancestorDataObject.ObjectTypeName == ObjectTypeNames.Appointment)
            {
                var appType = ancestorDataObject[FieldNames.Appointment.AppType].GetValue<ISuggestedValue>();
                var appointmentActivityTypeDisplayValue = appType?.Values?.FirstOrDefault()?.GetDisplayValue<string>();
                CheckRightAndSetSuggestedValue(coreDataObject,
                    FieldNames.TimeRecord.ActivityType,
                    (IPossibleValueCollection possibleValues) => possibleValues.FindByDisplayValue(appointmentActivityTypeDisplayValue));
            }
            else if (ancestorDataObject.ObjectTypeName == ObjectTypeNames.Task)
            {
                var actType = ancestorDataObject[FieldNames.Task.ActivityType].GetValue<ISuggestedValue>();
                var taskActivityTypeDisplayValue = actType?.Values.FirstOrDefault()?.GetDisplayValue<string>();
                CheckRightAndSetSuggestedValue(coreDataObject,
                    FieldNames.TimeRecord.ActivityType,
                    (IPossibleValueCollection possibleValues) => possibleValues.FindByDisplayValue(taskActivityTypeDisplayValue));
            }
        }

        private void InitializeParentInformation(ICoreDataObject coreDataObject, ICoreDataObject ancestorDataObject)
        {
            // Only Appointment and PhoneCall ancestors are linked through ParentGuid2; any other
            // ancestor leaves it unset.
            if (ancestorDataObject.ObjectTypeName == ObjectTypeNames.Appointment ||
                ancestorDataObject.ObjectTypeName == ObjectTypeNames.PhoneCall)
            {
                this.CheckRightAndSetValue(coreDataObject, FieldNames.TimeRecord.ParentGuid2, ancestorDataObject.GGUID);
            }
        }
    }
}
