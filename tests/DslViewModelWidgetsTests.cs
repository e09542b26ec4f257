/*
 * Tests three view-model areas with member-keyed fakes, whose Answers dictionaries map member
 * names such as "get_Owner" or "GetDataObjectList" to replies. The calendar tests capture or
 * filter the Query that TimeRecordCalendarDataSource and the gW summary send to the backend, and a
 * stub owner repository maps user ids to guids. The embedded-list test runs item lists through
 * ExtendedListUtils and checks how many items remain and whether an opening entry is added. The
 * grouped-values test makes the evaluator fail and checks that the error reaches the caller and
 * that the form's progress ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;
using DorvaLin.Core.DSL.ViewModel.Data.Evaluators.GroupedValue;
using DorvaLin.Core.DSL.ViewModel.Widget.Calendar.DataSources;
using DorvaLin.Core.DSL.ViewModel.Widget.List;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Query.ComparisonFilter;
using Xunit;

namespace DorvaLin.Tests
{
    /// <summary>
    /// The time-record calendar's data source (TimeRecordCalendarDataSource) building its backend query for the users
    /// chosen in the team selector, and the gW time-record calendar's hour summary.
    /// </summary>
    public class DslViewModelWidgetsCalendarTests
    {
        /// <summary>
        /// Owner repository stub: every lookup returns the same fixed users, whatever owner type or
        /// object type it asks for. The all-of-type owner is null.
        /// </summary>
        private sealed class Owners : ICorePermissionOwnerRepository
        {
            private readonly ICorePermissionOwner[] _users;

            public Owners(params ICorePermissionOwner[] users) => _users = users;

            public Task InitializeAsync() => Task.CompletedTask;
            public ICorePermissionOwnerCollection GetAll(params CorePermissionOwnerType[] permissionOwnerTypes) => new CorePermissionOwnerCollection(_users);
            public ICorePermissionOwnerCollection GetAccessible(ObjectType objectType, params CorePermissionOwnerType[] permissionOwnerTypes) => GetAll();
            ICorePermissionOwner ICorePermissionOwnerRepository.GetAllOfTypeOwner(CorePermissionOwnerType permissionOwnerType) => null;
        }

        /// <summary>
        /// User stub whose guid is built from the 32-character string it is given. Equality
        /// compares Id only, and the user grants rights for every object type.
        /// </summary>
        private sealed class User : ICorePermissionOwner
        {
            public User(int id, string guid)
            {
                Id = id;
                Gguid = new GUID(guid);
            }

            public int Id { get; }
            public GUID Gguid { get; }
            public CorePermissionOwnerType Type => CorePermissionOwnerType.User;
            public string SubType => null;
            public IReadOnlyCollection<ICorePermissionOwner> DirectGroups => Array.Empty<ICorePermissionOwner>();
            public IReadOnlyCollection<ICorePermissionOwner> AllGroups => Array.Empty<ICorePermissionOwner>();
            public IReadOnlyCollection<ICorePermissionOwner> DirectMembers => Array.Empty<ICorePermissionOwner>();
            public IReadOnlyCollection<ICorePermissionOwner> AllMembers => Array.Empty<ICorePermissionOwner>();
            public string DisplayName => "User " + Id;
            public string Description => null;
            public string EmailAddress => null;
            public string DomainName => null;
            public GUID AddressGuid => null;
            public bool Enabled => true;
            bool ICorePermissionOwner.AllOfTypeOwner => false;
            public bool GrantsRightsForObjectType(ObjectType objectType) => true;
            public bool Equals(ICorePermissionOwner other) => other?.Id == Id;
        }

        [Fact]
        public async Task TimeRecordsOfTheChosenKnownUsersOverlappingTheIntervalAreQueriedAndNoChoiceMeansOwnRecords()
        {
            var (backend, backendFake) = DslViewModelAddressDuplicateCheckTests.Fake<IBackend>.Create();
            Query query = null;
            // Each backend call overwrites query, so after a call it holds that call's Query. The
            // reply is an empty list.
            backendFake.Answers["GetDataObjectList"] = args =>
            {
                query = (Query)args[1];
                return Task.FromResult(new DataObjectList());
            };
            // Only users 7 and 8 are known, so id 99 finds no owner here.
            var owners = new Owners(new User(7, "AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA"), new User(8, "BBBBBBBBBBBBBBBBBBBBBBBBBBBBBBBB"));
            var (types, typesFake) = DslViewModelAddressDuplicateCheckTests.Fake<IObjectTypeDefinitionRepository>.Create();
            typesFake.Answers["TryGetObjectType"] = _ => false;
            var (factory, factoryFake) = DslViewModelAddressDuplicateCheckTests.Fake<ICoreDataObjectFactory>.Create();
            factoryFake.Answers["CreateCoreMassData"] = _ => null;
            var source = new TimeRecordCalendarDataSource(backend, null, types, factory, owners);

            // User 99 is unknown: it stays in the team filter but gives no guid.
            await source.GetForIntervalAsync(new[] { 7, 99 }, new DateTime(2026, 12, 1), new DateTime(2026, 12, 7));

            // The casts rely on a fixed sub-filter order: user guids first, then the start bound,
            // then the end bound.
            var filters = ((LogicFilter)query.Filter).SubFilters;
            var users = (GuidsComparisonFilter)filters[0];
            Assert.Equal(ComparisonOperator.In, users.Operator);
            // Only user 7's guid is in the In list, because 99 has no owner and so adds no guid.
            Assert.Equal(new[] { new GUID("AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA") }, users.Value.ToArray());
            var start = (DateTimeComparisonFilter)filters[1];
            var end = (DateTimeComparisonFilter)filters[2];
            // This is an overlap test: a record matches when it starts no later than 7 December
            // and ends no earlier than 1 December. A record from 30 November to 2 December
            // matches; one ending on 30 November does not.
            Assert.Equal((FieldNames.TimeRecord.Start, ComparisonOperator.LessThanOrEqual, new DateTime(2026, 12, 7)),
                (start.FieldName, start.Operator, start.Value.Value));
            Assert.Equal((FieldNames.TimeRecord.End, ComparisonOperator.GreaterThanOrEqual, new DateTime(2026, 12, 1)),
                (end.FieldName, end.Operator, end.Value.Value));
            // The team filter still carries both ids, 99 included. They are sorted here because
            // the test does not rely on the filter's order.
            Assert.Equal(new[] { 7, 99 }, query.TeamFilter.GetPermissionOwnerOids().OrderBy(oid => oid).ToArray());

            await source.GetForIntervalAsync(null, new DateTime(2026, 12, 1), new DateTime(2026, 12, 7));

            // With no users chosen, the team filter holds the logged-in user's system entry and
            // names no permission owner.
            Assert.True(query.TeamFilter.ContainsSystemEntry(TeamFilterSystemEntry.LoggedInUser));
            Assert.False(query.TeamFilter.ContainsAnyPermissionOwners());
        }

        [Fact]
        public async Task NoChosenKnownUserLeavesTheGuidFilterOutSoTheTeamFilterChoosesTheRecords()
        {
            var (backend, backendFake) = DslViewModelAddressDuplicateCheckTests.Fake<IBackend>.Create();
            Query query = null;
            backendFake.Answers["GetDataObjectList"] = args =>
            {
                query = (Query)args[1];
                return Task.FromResult(new DataObjectList());
            };
            var (types, typesFake) = DslViewModelAddressDuplicateCheckTests.Fake<IObjectTypeDefinitionRepository>.Create();
            typesFake.Answers["TryGetObjectType"] = _ => false;
            var (factory, factoryFake) = DslViewModelAddressDuplicateCheckTests.Fake<ICoreDataObjectFactory>.Create();
            factoryFake.Answers["CreateCoreMassData"] = _ => null;
            var source = new TimeRecordCalendarDataSource(backend, null, types, factory, new Owners(new User(7, "AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA")));

            // Neither no choice nor a choice of only the unknown 99 yields a guid. In both cases
            // the guid filter is left out of the query rather than sent empty.
            foreach (var userIds in new[] { null, new[] { 99 } })
            {
                await source.GetForIntervalAsync(userIds, new DateTime(2026, 12, 1), new DateTime(2026, 12, 7));
                Assert.DoesNotContain(((LogicFilter)query.Filter).SubFilters, filter => filter is GuidsComparisonFilter);
            }
        }

        /// <summary>
        /// The gW time-record calendar's toolbar summary for a page on Wednesday 1 October 2025: the month line
        /// counts October, as its label says, and the week line the whole week from Monday 29 September.
        /// </summary>
        [Fact]
        public async Task TheSummaryCountsTheSelectedDatesMonthAndTheWholeWeekAlsoWhenTheWeekBeginsInTheMonthBefore()
        {
            var owner = DslViewModelAddressDuplicateCheckTests.Fake<DorvaLin.Core.Base.Session.ISessionOwner>.Create();
            owner.Fake.Answers["get_Guid"] = _ => (GUID) "0x0000000000000000000000000000000A";
            var session = DslViewModelAddressDuplicateCheckTests.Fake<DorvaLin.Core.Base.Session.ISession>.Create();
            session.Fake.Answers["get_Owner"] = _ => owner.Instance;
            // Each record starts at 08:00 and carries its hours in REALTIME. The fake duration
            // converter turns that number straight into a TimeSpan of hours.
            DataObject Record(int month, int day, double hours)
            {
                var record = new DataObject(ObjectTypeNames.TimeRecord);
                record.SetField("USERGUID", owner.Instance.Guid);
                record.SetField("START_DT", new DateTime(2025, month, day, 8, 0, 0));
                record.SetField("END_DT", new DateTime(2025, month, day));
                record.SetField("REALTIME", hours);
                return record;
            }
            // This gives 8 hours on Tuesday 30 September and 2 hours on Thursday 2 October 2025.
            var records = new[] { Record(9, 30, 8), Record(10, 2, 2) };
            var (backend, backendFake) = DslViewModelAddressDuplicateCheckTests.Fake<IBackend>.Create();
            // The backend fake applies the query's own filter to the records, so which records are
            // counted depends on the ranges the summary asks for.
            backendFake.Answers["GetDataObjectList"] = args => Task.FromResult(new DataObjectList(records.Where(((Query)args[1]).Filter.IsSatisfiedBy)));
            var device = DslViewModelAddressDuplicateCheckTests.Fake<DorvaLin.Core.Base.Interface.DeviceInfo.IDeviceInfoProvider>.Create();
            // en-US formatting gives the month label "Oct 2025".
            device.Fake.Answers["get_FormatCulture"] = _ => DorvaLin.Core.Base.Interface.DeviceInfo.DeviceCulture.FromCultureInfo(new System.Globalization.CultureInfo("en-US"));
            var durations = DslViewModelAddressDuplicateCheckTests.Fake<DorvaLin.Core.Framework.Data.Formatting.Duration.IDurationConverter>.Create();
            durations.Fake.Answers["ConvertFieldValueTo24HTimeSpan"] = args => TimeSpan.FromHours((double)args[0]);
            var calendarType = typeof(DorvaLin.Core.DSL.ViewModel.Widget.Calendar.TimeRecord.GwTimeRecordingCalendarViewModel);
            // The calendar is created without running its constructor. Its only state is the
            // selected page, set on the base class's private field and dated Wednesday 1 October
            // 2025.
            var calendar = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(calendarType);
            typeof(DorvaLin.Core.DSL.ViewModel.Widget.Calendar.CalendarViewModelBase).GetField("_selectedCalendarPage", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(calendar, new DorvaLin.Core.DSL.ViewModel.Widget.Calendar.CalendarPageViewModel(new DateTime(2025, 10, 1), false, null, null, null, null, null, null, null, null, null, null, null, null));
            var summaryType = calendarType.GetNestedType("GwTimeRecordingCalendarSummaryViewModel", System.Reflection.BindingFlags.NonPublic);
            // The summary view model is a non-public nested type, so it is created by reflection
            // from the device, backend, session, duration converter and calendar.
            var summaryViewModel = Activator.CreateInstance(summaryType, device.Instance, backend, session.Instance, durations.Instance, calendar);

            await (Task)summaryType.GetMethod("ReloadAsync").Invoke(summaryViewModel, null);

            var summary = summaryType.GetProperty("Summary").GetValue(summaryViewModel);
            string Line(string name) => (string)summary.GetType().GetProperty(name).GetValue(summary);
            // For the month, only 2 October falls in October, so its 2 hours give "02:00". The
            // week from Monday 29 September holds both records, so 8 + 2 = 10 hours gives "10:00".
            Assert.Equal(("Oct 2025", "02:00", "10:00"), (Line("CurrentMonth"), Line("CurrentMonthValue"), Line("CurrentWeekValue")));
        }
    }

    /// <summary>
    /// Embedded lists (EmbeddedListViewModel, the custom lists with a limit) show at most MaxItemsShown records and, by the
    /// extended-entry mode, an entry that opens the full list (ExtendedListUtils).
    /// </summary>
    public class DslViewModelWidgetsEmbeddedListTests
    {
        /// <summary>
        /// Items are built with null collaborators, because these checks look only at the count and
        /// type of the items.
        /// </summary>
        private static List<MassDataListItemViewModel> Records(int count) =>
            Enumerable.Range(0, count).Select(_ => new MassDataListItemViewModel(null, null, null, true)).ToList();

        [Fact]
        public void AtMostMaxItemsAreShownAndTheModeDecidesTheEntryThatOpensTheFullList()
        {
            // Counts how often the entry's command opens the full list.
            int opened = 0;

            // One record more than shown was loaded: Auto cuts it and offers "more elements", whose tap opens the full list.
            var items = Records(6);
            // Six items are loaded and five are shown, so the entry replaces the sixth item
            // instead of following it. The count stays 6, with the entry at index 5.
            ExtendedListUtils.ProcessItemsForExtendedList(items, 5, ExtendedListEntryMode.Auto, null, null, () => opened++);
            Assert.Equal(6, items.Count);
            var entry = Assert.IsType<ExtendedListEntryItemViewModel>(items[5]);
            Assert.Equal(Strings.ListExtendedItemCaptionMoreElements, entry.Caption);
            entry.CustomCommand.Execute(null);
            Assert.Equal(1, opened);

            // Auto without more records adds nothing; Show always adds the entry ("details" when nothing was cut).
            items = Records(3);
            ExtendedListUtils.ProcessItemsForExtendedList(items, 5, ExtendedListEntryMode.Auto, null, null, () => opened++);
            Assert.Equal(3, items.Count);
            // Show appends the entry after the 3 items, at index 3, with the "details" caption
            // because nothing was cut.
            ExtendedListUtils.ProcessItemsForExtendedList(items, 5, ExtendedListEntryMode.Show, null, null, () => opened++);
            Assert.Equal(Strings.ListExtendedItemCaptionDetails, Assert.IsType<ExtendedListEntryItemViewModel>(items[3]).Caption);

            // Hide, or a list shown in a popup, only cuts.
            items = Records(7);
            // Hide cuts the 7 items down to 5 and adds no entry.
            ExtendedListUtils.ProcessItemsForExtendedList(items, 5, ExtendedListEntryMode.Hide, null, null, () => opened++);
            Assert.Equal(5, items.Count);
            Assert.DoesNotContain(items, item => item is ExtendedListEntryItemViewModel);
            items = Records(6);
            // In a Dialog popup even Show only cuts: the 6 items become 5 and no entry is added.
            ExtendedListUtils.ProcessItemsForExtendedList(items, 5, ExtendedListEntryMode.Show, null, PopupStyle.Dialog, () => opened++);
            Assert.Equal(5, items.Count);
        }
    }

    /// <summary>
    /// The grouped values list (GroupedValuesListViewModel) loading its groups through its evaluator.
    /// </summary>
    public class DslViewModelWidgetsGroupedValuesListTests
    {
        /// <summary>
        /// Factory stub that returns the preset evaluator, whatever context, script provider or
        /// definition it is given.
        /// </summary>
        private sealed class Evaluators : IGroupedValuesListValueEvaluatorFactory
        {
            public IGroupedWidgetValueEvaluator Evaluator;
            public IGroupedWidgetValueEvaluator Create(DorvaLin.Core.Framework.Context.IContext context, DorvaLin.Core.Framework.Scripting.ScriptContextProvider scriptContextProvider,
                IGroupedValuesListDefinition definition) => Evaluator;
        }

        [Fact]
        public async Task AFailedLoadEndsTheFormsProgressAndReachesTheCaller()
        {
            var (evaluator, evaluatorFake) = DslViewModelAddressDuplicateCheckTests.Fake<IGroupedWidgetValueEvaluator>.Create();
            // A subscription to ValueChanged is accepted and does nothing.
            evaluatorFake.Answers["add_ValueChanged"] = _ => null;
            // Every value request returns a faulted task.
            evaluatorFake.Answers["GetValueAsync"] = _ => Task.FromException<IGroupedWidgetValues>(new InvalidOperationException("no values"));
            var tracker = new DorvaLin.Core.Framework.Common.Progress.ProgressTracker();
            var form = new DorvaLin.Core.Framework.Form.FormViewModel(null, null, null, new ImmediateDispatcher(), null, tracker);
            var list = new GroupedValuesListViewModel(new ImmediateDispatcher(), new Evaluators { Evaluator = evaluator }, null);
            list.Initialize(new GroupedValuesListDefinition(), form);

            // The evaluator's InvalidOperationException comes back out of ApplyContext.
            await Assert.ThrowsAsync<InvalidOperationException>(() => list.ApplyContext(null));

            // The form's tracker shows no progress after the failed load.
            Assert.False(tracker.HasProgress);
        }
    }
}
