/*
 * Reads time-recording data from the Open backend. One method finds the end of the session owner's
 * latest time record that ends on or after a given day. The other finds a user's start of work for
 * a day from the working-hours definitions. The first runs a one-row query sorted by end in
 * descending order and turns backend errors into null. The second loads non-template working-hours
 * rows, takes the first one valid on the date, and combines that weekday's first from-time with
 * the date in local time.
 */
using VelreRa.Util;
using System;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Base.Setting.Server;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Query.ComparisonFilter;
using LorleRix.DomainEntity.Schema;

namespace DorvaLin.Core.DSL.ViewModel.Data.Util
{
    public static class TimeRecordUtilOpen
    {
        public static async Task<DateTime?> GetEndDateOfLastTimeRecordAfterAsync(ISession session, IBackend backend, Model.Data.IObjectTypeDefinition timeRecordObjectTypeDefinition, DateTime dateTime)
        {
            // Only the day part of dateTime is used, so a record ending any time from that
            // midnight on counts, even if it ends before dateTime's time of day.
            var dateFilter = new DateTimeComparisonFilter(FieldNames.TimeRecord.End, ComparisonOperator.GreaterThanOrEqual, dateTime.Date);
            var userFilter = new GuidComparisonFilter(FieldNames.TimeRecord.UserGuid, ComparisonOperator.Equal, session.Owner.Guid);
            var logicFilter = new LogicFilter(LogicFilterType.And, dateFilter, userFilter);

            // Sorting by end in descending order, with a page size of one, makes the single row
            // returned the latest end.
            QueryOrdering ordering = new QueryOrdering()
            {
                Direction = SortOrderDirection.Descending,
                Field = FieldNames.TimeRecord.End
            };

            // The all-accessible team filter keeps records from being hidden; the user filter
            // above limits the result to the owner.
            TeamFilter teamFilter = TeamFilter.CreateAllAccessible(ObjectTypeNames.TimeRecord);

            var query = new Query
            {
                Filter = logicFilter,
                OrderBy = new[] { ordering },
                TeamFilter = teamFilter
            };

            DataObjectList dataObjectList;

            try
            {
                // Only the End field of the first row is requested, which is all the caller needs.
                dataObjectList = await backend.GetDataObjectList(
                        ObjectTypeNames.TimeRecord,
                        query,
                        page: 1,
                        entriesPerPage: 1,
                        fields: new[] { FieldNames.TimeRecord.End }
                    )
                    .ConfigureAwait(false);
            }
            catch (BackendException)
            {
                // A backend failure gives null, the same result as finding no record; other
                // exception types still propagate.
                return null;
            }

            // Null when no record matched or the matching record has no end value.
            return dataObjectList.Objects.FirstOrDefault()?.GetField<DateTime?>(FieldNames.TimeRecord.End);
        }

        public static async Task<DateTime?> GetStartOfWorkTimeAsync(IBackend backend, GUID userGuid, DateTime now)
        {
            // Template rows are excluded, so only working-hours definitions in real use are
            // considered.
            var activeFilter = new BooleanComparisonFilter(new FieldName("IsTemplate"), ComparisonOperator.Equal, false);
            var userFilter = new GuidComparisonFilter(new FieldName("USERGUID"), ComparisonOperator.Equal, userGuid);
            var logicFilter = new LogicFilter(LogicFilterType.And, activeFilter, userFilter);

            Query query = new Query
            {
                Filter = logicFilter,
                TeamFilter = TeamFilter.CreateAllAccessible(new ObjectTypeName("WORKINGHOURS"))
            };

            // Only the first page of 100 rows is read, and no ordering is set, so the order in
            // which the backend returns rows decides which valid definition counts as first. A
            // BackendException is not caught here, so it propagates to the caller.
            DataObjectList dataObjectList = await backend.GetDataObjectList(
                new ObjectTypeName("WORKINGHOURS"),
                query,
                page: 1,
                entriesPerPage: 100)
                .ConfigureAwait(false);

            var definition = FindFirstValidWorkingHourDefinition(now, dataObjectList);
            if (definition == null)
            {
                return null;
            }

            return GetStartOfWorkFromWorkingHourDefinition(now, definition);
        }

        /// <summary>
        /// A row is valid when the day of dateTime lies between VALIDFROM and VALIDTO inclusive,
        /// comparing dates only. A missing field or a null value leaves that side open. For
        /// example, with VALIDTO on day D, a dateTime on day D at 23:00 is still valid.
        /// </summary>
        private static IDataObject FindFirstValidWorkingHourDefinition(DateTime dateTime, DataObjectList definitions)
        {
            bool IsNotYetValid(IDataObject dataObject)
            {
                if (!dataObject.ContainsField(new FieldName("VALIDFROM")))
                {
                    return false;
                }

                DateTime? validFrom = dataObject.GetField<DateTime?>(new FieldName("VALIDFROM"));
                return validFrom.HasValue && dateTime.Date < validFrom.Value.Date;
            }

            bool IsNoLongerValid(IDataObject dataObject)
            {
                if (!dataObject.ContainsField(new FieldName("VALIDTO")))
                {
                    return false;
                }

                DateTime? validTo = dataObject.GetField<DateTime?>(new FieldName("VALIDTO"));
                return validTo.HasValue && dateTime.Date > validTo.Value.Date;
            }

            return definitions.Objects.FirstOrDefault(dataObject =>
                !IsNotYetValid(dataObject) && !IsNoLongerValid(dataObject));
        }

        private static DateTime? GetStartOfWorkFromWorkingHourDefinition(DateTime date, IDataObject definition)
        {
            DateTime? fromValue;
            // Each weekday reads its own FROM1 field. The default branch only gives fromValue a
            // definite value, since DayOfWeek has exactly these seven members.
            switch (date.DayOfWeek)
            {
                case DayOfWeek.Monday:
                    fromValue = definition.GetField<DateTime?>(new FieldName("MONDAYFROM1"));
                    break;
                case DayOfWeek.Tuesday:
                    fromValue = definition.GetField<DateTime?>(new FieldName("TUESDAYFROM1"));
                    break;
                case DayOfWeek.Wednesday:
                    fromValue = definition.GetField<DateTime?>(new FieldName("WEDNESDAYFROM1"));
                    break;
                case DayOfWeek.Thursday:
                    fromValue = definition.GetField<DateTime?>(new FieldName("THURSDAYFROM1"));
                    break;
                case DayOfWeek.Friday:
                    fromValue = definition.GetField<DateTime?>(new FieldName("FRIDAYFROM1"));
                    break;
                case DayOfWeek.Saturday:
                    fromValue = definition.GetField<DateTime?>(new FieldName("SATURDAYFROM1"));
                    break;
                case DayOfWeek.Sunday:
                    fromValue = definition.GetField<DateTime?>(new FieldName("SUNDAYFROM1"));
                    break;
                default:
                    fromValue = null;
                    break;
            }

            // A definition with no start time for that weekday yields null, the same result as
            // having no valid definition.
            if (!fromValue.HasValue)
            {
                return null;
            }

            // Both values are turned into local time before the date and the hour and minute are taken;
            // seconds are dropped.
            DateTime localTime = date.ToLocalTime();
            // ToLocalTime treats a value of Unspecified kind as UTC, so the stored time's kind
            // decides whether an offset is applied.
            DateTime workStart = fromValue.Value.ToLocalTime();

            // The result has local kind.
            return new DateTime(localTime.Year,localTime.Month,localTime.Day, workStart.Hour, workStart.Minute,0, DateTimeKind.Local);
        }
    }
}
