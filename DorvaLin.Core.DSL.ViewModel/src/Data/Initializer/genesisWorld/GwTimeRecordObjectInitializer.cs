/*
 * Fills a new time record with default values, using its direct parent object when one exists.
 * With a parent, the keyword, the type and, for some parent types, a second parent reference are
 * copied onto the record. The owner's display name is then set as user name, and a time frame is
 * chosen. The first match wins: the parent's own start and end, then a start passed as a custom
 * parameter, then the end of the owner's latest record ending today, with the current time as end.
 * PlaceInTime snaps the frame to the configured granularity and sets actual time in days and
 * charge time to zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Util;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Base.Utils;
using DorvaLin.Core.DSL.ViewModel.Data.Initializer.Parameters;
using DorvaLin.Core.DSL.ViewModel.Data.Util;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Query.ComparisonFilter;
using LorleRix.DomainEntity.Settings;
using LorleRix.DomainEntity.Tagging;

namespace DorvaLin.Core.DSL.ViewModel.Data.Initializer.genesisWorld
{
    public class GwTimeRecordObjectInitializer : IDataObjectInitializer
    {
        private readonly ISession _session;
        private readonly IDateTimeInfoProvider _dateTimeInfoProvider;
        private readonly IBackend _backend;
        /// <summary>
        /// Parent types whose start and end become the record's time frame; both are read through
        /// the appointment field names in TryGetAncestorDates.
        /// </summary>
        private static readonly HashSet<ObjectTypeName> DurationInheritingObjectTypeNames = new()
        {
            ObjectTypeNames.Appointment,
            ObjectTypeNames.PhoneCall
        };

        /// <summary>
        /// Parent types whose type name and GGUID are written into the secondary parent fields; for
        /// other parents these fields are left as they are.
        /// </summary>
        private static readonly HashSet<ObjectTypeName> SecondaryParentFieldsFillingObjectTypeNames = new()
        {
            ObjectTypeNames.Appointment,
            ObjectTypeNames.PhoneCall,
            ObjectTypeNames.Document,
            ObjectTypeNames.EMail,
            ObjectTypeNames.Opportunity,
            ObjectTypeNames.Todo,
            ObjectTypeNames.Holiday,
        };

        public GwTimeRecordObjectInitializer(ISession session, IDateTimeInfoProvider dateTimeInfoProvider, IBackend backend)
        {
            _session = session;
            _dateTimeInfoProvider = dateTimeInfoProvider;
            _backend = backend;
        }

        public async Task InitializeDataObjectAsync(ICoreDataObject coreDataObject, IDataObjectInitializationParameters initializationParameters)
        {
            await SetDefaultValuesFor(coreDataObject, initializationParameters);
        }

        private async Task SetDefaultValuesFor(ICoreDataObject coreDataObject, IDataObjectInitializationParameters initializationParameters)
        {
            // Stays null when there is no parent; InitializeTimeFrame relies on that null to skip
            // the parent-date path.
            ICoreDataObject ancestorCoreDataObject = null;

            if (initializationParameters.AncestorDataObjects.HasAncestors)
            {
                ancestorCoreDataObject = initializationParameters.AncestorDataObjects.DirectAncestor;

                InitializeKeyword(coreDataObject, ancestorCoreDataObject);
                InitializeGwsType(coreDataObject, ancestorCoreDataObject);
                InitializeParentRelatedSystemFields(coreDataObject, ancestorCoreDataObject);
            }

            coreDataObject[FieldNames.TimeRecord.UserName].SetValue(_session.Owner.DisplayName);
            await InitializeTimeFrame(coreDataObject, ancestorCoreDataObject, initializationParameters);
        }


        /// <summary>
        /// Starts from the parent's Keyword field, then replaces it with the address summary for an
        /// address parent or the subject for an e-mail parent, so those two types never keep their
        /// own keyword.
        /// </summary>
        private static void InitializeKeyword(ICoreDataObject coreDataObject, ICoreDataObject ancestorCoreDataObject)
        {
            string keyword = ancestorCoreDataObject[FieldNames.Keyword].GetValue<string>();

            if (string.Equals(ObjectTypeNames.Address, ancestorCoreDataObject.ObjectTypeName))
            {
                keyword = AddressUtil.GetAddressInfo(ancestorCoreDataObject);
            }

            if (string.Equals(ObjectTypeNames.EMail, ancestorCoreDataObject.ObjectTypeName))
            {
                keyword = ancestorCoreDataObject[FieldNames.EMail.Subject].GetValue<string>();
            }

            coreDataObject[FieldNames.Keyword].SetValue(keyword);
        }

        /// <summary>
        /// A ticket parent sets the database language type from the ticket settings and not the
        /// parent's type. Any other parent copies its type only when its type status is available;
        /// otherwise the record's type is left untouched.
        /// </summary>
        private void InitializeGwsType(ICoreDataObject coreDataObject, ICoreDataObject ancestorCoreDataObject)
        {
            if (IsTicket(ancestorCoreDataObject))
            {
                coreDataObject.TypeStatus.DatabaseLanguageType = _session.Settings.Ticket.TimeRecordType;
            }
            else if (ancestorCoreDataObject.TypeStatus.Available)
            {
                coreDataObject.TypeStatus.Type = ancestorCoreDataObject.TypeStatus.Type;
            }
        }

        private static bool IsTicket(ICoreDataObject coreDataObject)
        {
            // True only for a Task whose Ticket field reads true.
            return ObjectTypeNames.Task.Equals(coreDataObject.ObjectTypeName) == true && coreDataObject[FieldNames.Task.Ticket].GetValue<bool>() != false;
        }

        private static void InitializeParentRelatedSystemFields(ICoreDataObject coreDataObject, ICoreDataObject ancestorCoreDataObject)
        {
            if (!SecondaryParentFieldsFillingObjectTypeNames.Contains(ancestorCoreDataObject.ObjectTypeName))
            {
                return;
            }

            coreDataObject[FieldNames.TimeRecord.ParentTableName2].SetValue(ancestorCoreDataObject.ObjectTypeName);
            coreDataObject[FieldNames.TimeRecord.ParentGuid2].SetValue(ancestorCoreDataObject.GGUID);
        }

        private async Task InitializeTimeFrame(ICoreDataObject coreDataObject, ICoreDataObject ancestorCoreDataObject, IDataObjectInitializationParameters parameters)
        {
            // The parent branch needs both dates present; if either is missing, the code falls
            // through to the parameter and last-record paths.
            if (ancestorCoreDataObject != null && DurationInheritingObjectTypeNames.Contains(ancestorCoreDataObject.ObjectTypeName) && TryGetAncestorDates(ancestorCoreDataObject, out DateTime? ancestorStartDate, out DateTime? ancestorEndDate))
            {
                PlaceInTime(coreDataObject, ancestorStartDate.Value, ancestorEndDate.Value);
                return;
            }

            if (parameters.TryGetCustomParameter(out TimeRecordInitializationParameter timeRecordInitializationParameter))
            {
                // A parameter whose Start is null counts as absent. A given Start with no end
                // makes the record one granularity step long.
                if(timeRecordInitializationParameter.Start is not null)
                {
                    PlaceInTime(coreDataObject, timeRecordInitializationParameter.Start.Value);
                    return;
                }
            }

            await InitializeByLastEndingTimeRecord(coreDataObject);
        }

        private async Task InitializeByLastEndingTimeRecord(ICoreDataObject coreDataObject)
        {
            var startDate = await CalculateStartTime();

            PlaceInTime(coreDataObject, startDate, _dateTimeInfoProvider.Now);
        }

        /// <summary>
        /// Examples: with no record ending today, or one without an end, the start is 08:00 today.
        /// A record ending at 12:30 gives 13:00 that day, and one ending at 15:10 gives 15:10.
        /// </summary>
        private async Task<DateTime> CalculateStartTime()
        {
            var lastEndingTimeRecord = await GetLastEndingTimeRecord();
            var lastEndOfTimeRecord = lastEndingTimeRecord?.GetField<DateTime?>(FieldNames.TimeRecord.End);
            if (lastEndingTimeRecord == null || !lastEndOfTimeRecord.HasValue)
            {
                return _dateTimeInfoProvider.Now.Date.AddHours(8);
            }

            if (IsTimeBetween12PmAnd1Pm(lastEndOfTimeRecord.Value))
            {
                return lastEndOfTimeRecord.Value.Date.AddHours(13);
            }

            return lastEndOfTimeRecord.Value;
        }

        private bool IsTimeBetween12PmAnd1Pm(DateTime endTime)
        {
            var timeOfDay = endTime.TimeOfDay;
            var tweelfPm = TimeSpan.FromHours(12);
            var onePm = TimeSpan.FromHours(13);

            // Both bounds are inclusive, so an end at exactly 12:00 also moves to 13:00, and 13:00
            // stays 13:00.
            return timeOfDay >= tweelfPm && timeOfDay <= onePm;
        }

        private static bool TryGetAncestorDates(ICoreDataObject ancestorCoreDataObject, out DateTime? ancestorStartDate, out DateTime? ancestorEndDate)
        {
            ancestorStartDate = ancestorCoreDataObject[FieldNames.Appointment.Start].GetValue<DateTime?>();
            ancestorEndDate = ancestorCoreDataObject[FieldNames.Appointment.End].GetValue<DateTime?>();

            return ancestorStartDate.HasValue && ancestorEndDate.HasValue;
        }

        private void PlaceInTime(ICoreDataObject coreDataObject, DateTime startDate, DateTime? endDate = null)
        {
            // The step comes from the session's time recording settings and drives both the Floor
            // of the start and the Round of the end.
            var delta = TimeSpan.FromMinutes(_session.Settings.TimeRecording.RealTimeGranularityMinutes);
            var start = startDate.Floor(delta);
            DateTime end;
            double actual;
            // The check uses the unsnapped start date. If the end is missing or not later, the
            // record gets one step. With 15 minutes that is start plus 15 minutes and actual
            // 15/1440 ≈ 0.0104 days.
            if (endDate.HasValue && endDate > startDate)
            {
                end = endDate.Value.Round(delta);
                // Actual time is in days, so a snapped span of 90 minutes is stored as 0.0625.
                actual = (end - start).TotalDays;
            }
            else
            {
                end = start + delta;
                actual = delta.TotalDays;
            }

            coreDataObject[FieldNames.TimeRecord.Start].SetValue(start);
            coreDataObject[FieldNames.TimeRecord.End].SetValue(end);
            coreDataObject[FieldNames.TimeRecord.ActualTime].SetValue(actual);
            // Charge time is reset to zero on every path, whatever the frame.
            coreDataObject[FieldNames.TimeRecord.ChargeTime].SetValue(0);
        }

        private async Task<IDataObject> GetLastEndingTimeRecord()
        {
            // The newest record by end time among the user's records that end today, at or after
            // midnight, so entries of earlier days are not picked.
            var query = new Query
            {
                Filter = new LogicFilter(LogicFilterType.And,
                    new DateTimeComparisonFilter(FieldNames.TimeRecord.End, ComparisonOperator.GreaterThanOrEqual, _dateTimeInfoProvider.Now.Date),
                    new GuidComparisonFilter(FieldNames.TimeRecord.UserGuid, ComparisonOperator.Equal, _session.Owner.Guid)),
                OrderBy = new[]
                {
                    new QueryOrdering
                    {
                        Direction = SortOrderDirection.Descending, Field = FieldNames.TimeRecord.End
                    },
                },
                TeamFilter = TeamFilter.CreateWithEntries(ObjectTypeNames.TimeRecord, TeamFilterEntry.CreateSystemEntry(TeamFilterSystemEntry.LoggedInUser))
            };

            // A BackendException is treated as having no record today, so CalculateStartTime falls
            // back to 08:00 of the current day.
            try
            {
                var lastEndingTimeRecords = await _backend.GetDataObjectList(ObjectTypeNames.TimeRecord, query, "", null, 1, 1);

                // With the descending end-time order, the first object is the one with the latest
                // end; an empty result gives null.
                return lastEndingTimeRecords.Objects.FirstOrDefault();
            }
            catch (BackendException)
            {
                return null;
            }
        }
    }
}
