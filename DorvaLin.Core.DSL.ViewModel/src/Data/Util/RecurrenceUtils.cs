/*
 * Static helpers for recurring data objects, meaning objects tied together by a shared PeriodGuid
 * value. The field helpers write recurrence fields straight onto the passed core data object. The
 * async helpers query the backend with a team filter covering all accessible objects. One finds
 * the earliest object of a series; the other finds which of the given GUIDs belong to any series.
 * The two link helpers are lazy iterators that both use IsGeneralLink. They treat general links
 * oppositely and judge every other link by whether its link definition accepts multiple targets.
 */
namespace DorvaLin.Core.DSL.ViewModel.Data.Util
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using DorvaLin.Core.DSL.Model;
    using DorvaLin.Core.Framework.Data;
    using DorvaLin.Core.Framework.Data.Linking;
    using LorleRix.Backend;
    using LorleRix.Backend.Services.Linking;
    using LorleRix.Backend.Services.Recurrences;
    using LorleRix.DomainEntity;
    using LorleRix.DomainEntity.Query;
    using LorleRix.DomainEntity.Query.ComparisonFilter;

    public static class RecurrenceUtils
    {
        /// <summary>
        /// Integer codes for the period scheme, from 0 for daily up to 3 for yearly.
        /// </summary>
        public const int PeriodSchemeDaily = 0;

        public const int PeriodSchemeWeekly = 1;

        public const int PeriodSchemeMonthly = 2;

        public const int PeriodSchemeYearly = 3;

        /// <summary>
        /// End type codes: 0 ends a series after a number of appointments, 1 ends it at an end
        /// date.
        /// </summary>
        public const int EndTypeFieldValueByNumberOfAppointments = 0;

        public const int EndTypeFieldValueByEndDate = 1;

        /// <summary>
        /// Monthly type codes; ResetRecurrenceFields writes the by-day-of-month code (0) into the
        /// DayOfMonth field.
        /// </summary>
        public const int MonthlyTypeFieldValueByDayOfMonth = 0;

        public const int MonthlyTypeFieldValueByIndexing = 1;

        /// <summary>
        /// Writes whatever the handler reports as the empty DayOfMonth value, which need not be
        /// null or 0.
        /// </summary>
        public static void ResetMonthlyFields(IBackendRecurrenceHandler backendRecurrenceHandler, ICoreDataObject coreDataObject)
        {
            coreDataObject[FieldNames.Recurrence.DayOfMonth].SetValue(backendRecurrenceHandler.EmptyDayOfMonthFieldValue);
        }

        public static void ResetYearlyFields(IBackendRecurrenceHandler backendRecurrenceHandler, ICoreDataObject coreDataObject)
        {
            coreDataObject[FieldNames.Recurrence.MonthOfYear].SetValue(backendRecurrenceHandler.EmptyMonthOfYearFieldValue);
        }

        /// <summary>
        /// A null value gives false, because a lifted comparison with null is false; 0 or any
        /// negative value also gives false. For example, 15 yields true, while the 0 left by
        /// ResetRecurrenceFields yields false.
        /// </summary>
        public static bool IsDayOfMonthInitialized(ICoreDataObject coreDataObject)
        {
            int? dayOfMonth = coreDataObject[FieldNames.Recurrence.DayOfMonth].GetValue<int?>();

            return dayOfMonth > 0;
        }

        public static void ResetRecurrenceFields(ICoreDataObject coreDataObject)
        {
            // All the assignments below run inside one BatchChange call on the same object rather
            // than as separate top-level writes.
            coreDataObject.BatchChange(
                () =>
                    {
                        // The casts select the typed SetValue overload; a bare null literal would
                        // not say which value type to write.
                        coreDataObject[FieldNames.Recurrence.PeriodGuid].SetValue((GUID)null);
                        coreDataObject[FieldNames.Recurrence.PeriodSchema].SetValue((int?)null);
                        coreDataObject[FieldNames.Recurrence.PeriodStart].SetValue((DateTime?)null);
                        coreDataObject[FieldNames.Recurrence.PeriodEnd].SetValue((DateTime?)null);
                        coreDataObject[FieldNames.Recurrence.PeriodN].SetValue((int?)null);
                        // DayOfMonth receives 0 instead of null, so IsDayOfMonthInitialized
                        // reports false after a reset.
                        coreDataObject[FieldNames.Recurrence.DayOfMonth].SetValue((int?)MonthlyTypeFieldValueByDayOfMonth);
                        coreDataObject[FieldNames.Recurrence.MonthOfYear].SetValue((int?)null);
                        coreDataObject[FieldNames.Recurrence.PeriodSchemaDistinct].SetValue((int?)null);
                        // Monthly ordinal and weekday flags are cleared to false rather than null.
                        coreDataObject[FieldNames.Recurrence.PerMonthFirst].SetValue((bool?)false);
                        coreDataObject[FieldNames.Recurrence.PerMonthSecond].SetValue((bool?)false);
                        coreDataObject[FieldNames.Recurrence.PerMonthThird].SetValue((bool?)false);
                        coreDataObject[FieldNames.Recurrence.PerMonthFourth].SetValue((bool?)false);
                        coreDataObject[FieldNames.Recurrence.PerMonthLast].SetValue((bool?)false);
                        coreDataObject[FieldNames.Recurrence.PerWeekMonday].SetValue((bool?)false);
                        coreDataObject[FieldNames.Recurrence.PerWeekTuesday].SetValue((bool?)false);
                        coreDataObject[FieldNames.Recurrence.PerWeekWednesday].SetValue((bool?)false);
                        coreDataObject[FieldNames.Recurrence.PerWeekThursday].SetValue((bool?)false);
                        coreDataObject[FieldNames.Recurrence.PerWeekFriday].SetValue((bool?)false);
                        coreDataObject[FieldNames.Recurrence.PerWeekSaturday].SetValue((bool?)false);
                        coreDataObject[FieldNames.Recurrence.PerWeekSunday].SetValue((bool?)false);
                        coreDataObject[FieldNames.Recurrence.PerWeekWorkday].SetValue((bool?)false);
                        coreDataObject[FieldNames.Recurrence.PerWeekWeekendDay].SetValue((bool?)false);
                        coreDataObject[FieldNames.Recurrence.PerWeekAnyDay].SetValue((bool?)false);
                        // The conflict settings are addressed by literal field names instead of
                        // FieldNames constants; the count goes to null and each day flag to false.
                        coreDataObject["PERCONFLICTS"].SetValue((int?)null);
                        coreDataObject["PERCONFLICTMO"].SetValue((bool?)false);
                        coreDataObject["PERCONFLICTTU"].SetValue((bool?)false);
                        coreDataObject["PERCONFLICTWE"].SetValue((bool?)false);
                        coreDataObject["PERCONFLICTTH"].SetValue((bool?)false);
                        coreDataObject["PERCONFLICTFR"].SetValue((bool?)false);
                        coreDataObject["PERCONFLICTSA"].SetValue((bool?)false);
                        coreDataObject["PERCONFLICTSU"].SetValue((bool?)false);
                        coreDataObject["PERCONFLICTHO"].SetValue((bool?)false);
                        // These fields mark an object as an exception to or an edited instance of
                        // a series; they are cleared along with the original start and end times
                        // below.
                        coreDataObject["EXCLUSION_EVENT"].SetValue((bool?)false);
                        coreDataObject["SINGLE_MODIFIED"].SetValue((bool?)false);
                        coreDataObject["START_DT_ORIG"].SetValue((DateTime?)null);
                        coreDataObject["END_DT_ORIG"].SetValue((DateTime?)null);
                    });
        }

        /// <summary>
        /// A null periodGuid returns null without calling the backend. Otherwise the call asks for
        /// one page holding one entry, sorted by StartDt ascending and fetching only the Gguid
        /// field, so the earliest-starting member of the series comes back.
        /// </summary>
        public static async Task<GUID> GetFirstDataObjectGuidAsync(
            IBackend backend,
            ObjectTypeName objectTypeName,
            GUID periodGuid,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            if (periodGuid == null)
            {
                return null;
            }

            // Matching is on equality with the given period GUID, across every team the caller can
            // access.
            var query = new Query
            {
                Filter = new GuidComparisonFilter(FieldNames.Recurrence.PeriodGuid, ComparisonOperator.Equal, periodGuid),
                OrderBy = new[] { new QueryOrdering { Field = FieldNames.StartDt, Direction = SortOrderDirection.Ascending } },
                TeamFilter = TeamFilter.CreateAllAccessible(objectTypeName)
            };

            var dataObjectList = await backend.GetDataObjectList(
                objectTypeName,
                query,
                fields: new[] { FieldNames.Gguid },
                page: 1,
                entriesPerPage: 1,
                cancellationToken: cancellationToken);

            // An empty result yields null through FirstOrDefault and the null-conditional access.
            return dataObjectList.Objects.FirstOrDefault()?.GGUID;
        }

        /// <summary>
        /// Returns those of the given GUIDs whose objects have a non-null PeriodGuid, in the order
        /// the backend returns them. GUIDs with no matching or visible object are simply absent.
        /// The request passes no paging arguments, so whatever that single call returns is the
        /// result.
        /// </summary>
        public static async Task<IReadOnlyCollection<GUID>> FilterRecurrentDataObjectGuidsAsync(
            IBackend backend,
            IBackendRecurrenceHandler backendRecurrenceHandler,
            ObjectTypeName objectTypeName,
            IEnumerable<GUID> dataObjectGuids,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // Both conditions must hold: the GUID is in the input set and the object belongs to a
            // series.
            var query = new Query
            {
                Filter = new LogicFilter(
                    LogicFilterType.And,
                    new GuidsComparisonFilter(FieldNames.Gguid, ComparisonOperator.In, dataObjectGuids),
                    new NullComparisonFilter(FieldNames.Recurrence.PeriodGuid, ComparisonOperator.NotNull)),
                TeamFilter = TeamFilter.CreateAllAccessible(objectTypeName)
            };

            var dataObjectList = await backend.GetDataObjectList(
                objectTypeName,
                query,
                fields: new[] { FieldNames.Gguid },
                cancellationToken: cancellationToken);

            // Distinct removes repeats; for example, an input of A, A and B, where only A is
            // recurrent, yields just A.
            var recurrentDataObjectGuids = dataObjectList.Objects
                .Select(dataObject => (GUID)dataObject.GGUID)
                .Distinct()
                .ToList();

            return recurrentDataObjectGuids;
        }

        /// <summary>
        /// Picks the links from a recurrent object that it cannot keep. General links are always
        /// skipped. A link is yielded only when its target type is known, its attributed definition
        /// resolves from the recurrent object and can be reversed, and the reversed definition
        /// disallows multiple targets. A link failing any of these lookups is dropped silently
        /// rather than reported. The result is lazy, so the input is only walked while the caller
        /// enumerates.
        /// </summary>
        public static IEnumerable<LinkObject> GetIncompatibleLinksFromRecurrences(
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IBackendLinkHandler backendLinkHandler,
            ICoreDataObject recurrentCoreDataObject,
            IEnumerable<LinkObject> linkObjectsFromRecurrences)
        {
            foreach (var linkObject in linkObjectsFromRecurrences)
            {
                // skip general links
                if (IsGeneralLink(backendLinkHandler, linkObject))
                {
                    continue;
                }

                if (objectTypeDefinitionRepository.TryGetObjectType(linkObject.Target.ObjectTypeName, out var targetObjectType) &&
                    recurrentCoreDataObject.Links
                        .TryResolveAttributedLinkDefinition(
                            targetObjectType,
                            linkObject.Attribute,
                            linkObject.Source.Role,
                            linkObject.Target.Role,
                            out var attributedLinkDefinition))
                {
                    // The check runs on the reversed definition, which looks at the link from the
                    // target side, so a target that may point to only one object makes the link
                    // incompatible.
                    if (recurrentCoreDataObject.Links.TryReverseLinkDefinition(attributedLinkDefinition, out var reversedLinkDefinition))
                    {
                        if (!reversedLinkDefinition.MultipleTargetsAllowed)
                        {
                            yield return linkObject;
                            continue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Picks the links to a recurrent object that the source may keep. General links are
        /// yielded unconditionally. Any other link is yielded only when its definition resolves
        /// from the source object and allows multiple targets. Unknown target types and unresolved
        /// definitions are dropped.
        /// </summary>
        public static IEnumerable<LinkObject> GetCompatibleLinksToRecurrences(
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IBackendLinkHandler backendLinkHandler,
            ICoreDataObject sourceCoreDataObject,
            IEnumerable<LinkObject> linkObjectsToRecurrences)
        {
            foreach (var linkObject in linkObjectsToRecurrences)
            {
                // general links are always compatible
                if (IsGeneralLink(backendLinkHandler, linkObject))
                {
                    yield return linkObject;
                    continue;
                }

                if (objectTypeDefinitionRepository.TryGetObjectType(linkObject.Target.ObjectTypeName, out var targetObjectType) &&
                    sourceCoreDataObject.Links
                        .TryResolveAttributedLinkDefinition(
                            targetObjectType,
                            linkObject.Attribute,
                            linkObject.Source.Role,
                            linkObject.Target.Role,
                            out var attributedLinkDefinition))
                {
                    // Unlike the incoming check, no reversal is done; the definition is judged as
                    // resolved from the source's side.
                    if (attributedLinkDefinition.MultipleTargetsAllowed)
                    {
                        yield return linkObject;
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// A link counts as general when its attribute is null or empty, or equals the handler's
        /// general link attribute ignoring case. For example, with a general attribute of
        /// "general", an attribute of "GENERAL" matches.
        /// </summary>
        private static bool IsGeneralLink(
            IBackendLinkHandler backendLinkHandler,
            LinkObject linkObject)
        {
            var generalLinkName = backendLinkHandler.GeneralLinkAttribute;

            return string.IsNullOrEmpty(linkObject.Attribute) || string.Equals(linkObject.Attribute, generalLinkName, StringComparison.OrdinalIgnoreCase);
        }
    }
}
