/*
 * Tests three components of the older shell against hand-built fakes, with no server running. Each
 * `Fake<T>.Create` returns an instance plus a fake whose `Answers` map member names (property
 * getters as `get_…`, event subscriptions as `add_…`) to lambdas over the call's arguments. The
 * download strategy test records every backend interval query and every list handed to the
 * mass-data factory, then asserts on those recordings. The vCard test feeds raw vCard text to a
 * parser built on a stub address type definition. The lifecycle test keeps its settings, clock and
 * network in mutable fields that the fakes read on every call, so one handler is tried under
 * changing conditions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Util;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Lifecycle.Handler;
using DorvaLin.Core.DSL.ViewModel.Service.Download.Strategy;
using DorvaLin.Core.DSL.ViewModel.VCard;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Storage.Common.Sync;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;
using LorleRix.DomainEntity.Synchronization;
using Xunit;
using ITeamFilterFactory = DorvaLin.Core.Framework.Data.Team.ITeamFilterFactory;
using static DorvaLin.Tests.DslViewModelAddressDuplicateCheckTests;

namespace DorvaLin.Tests
{
    /// <summary>
    /// The calendar download strategies (OpenDownloadStrategyRepository, registered by the TortaVel and PIA products): one backend
    /// query for the interval with the type's fields and the team filter of the chosen users, each record once.
    /// </summary>
    public class DslViewModelDownloadStrategyTests
    {
        /// <summary>
        /// Each `GetDataObjectsByInterval` call's argument array, read by position: type, start,
        /// end, date field, and from index 5 the field list and team filter.
        /// </summary>
        private readonly List<object[]> _intervalQueries = new List<object[]>();
        /// <summary>
        /// The lists the strategy hands to `CreateCoreMassData`; the fake returns null, so what
        /// gets wrapped is the only visible outcome.
        /// </summary>
        private readonly List<IDataObjectList> _wrappedLists = new List<IDataObjectList>();
        private readonly OpenDownloadStrategyRepository _repository;

        public DslViewModelDownloadStrategyTests()
        {
            var (backend, backendFake) = Fake<IBackend>.Create();
            backendFake.Answers["GetDataObjectsByInterval"] = args =>
            {
                _intervalQueries.Add(args);
                // Record A comes back twice, so the wrapped list shows whether duplicates are
                // dropped: three records in, two expected out.
                return Task.FromResult(new DataObjectList(Record("A"), Record("B"), Record("A")));
            };
            var (factory, factoryFake) = Fake<ICoreDataObjectFactory>.Create();
            factoryFake.Answers["CreateCoreMassData"] = args =>
            {
                _wrappedLists.Add((IDataObjectList)args[0]);
                return null;
            };
            var (teamFilterFactory, teamFilterFake) = Fake<ITeamFilterFactory>.Create();
            // Builds a real `TeamFilter` from the type and entries the strategy passes, so the
            // assertions can inspect which users and system entries it asked for.
            teamFilterFake.Answers["CreateWithDefaultRole"] = args => TeamFilter.CreateWithEntries((ObjectTypeName)args[0], (IEnumerable<TeamFilterEntry>)args[1]);

            _repository = new OpenDownloadStrategyRepository(backend, factory, teamFilterFactory);
        }

        /// <summary>
        /// An APPOINTMENT record with only its GGUID set, so two records from this helper with the
        /// same guid differ in nothing.
        /// </summary>
        private static DataObject Record(string guid)
        {
            var record = new DataObject("APPOINTMENT");
            record.SetField("GGUID", guid);
            return record;
        }

        [Fact]
        public async Task AppointmentsOfTheChosenUsersAreLoadedOnceForTheInterval()
        {
            var start = new DateTime(2026, 12, 7);
            var end = new DateTime(2026, 12, 13);

            // 7 and 9 stand for the chosen users and should reach the team filter as permission
            // owner oids.
            await _repository.GetStrategyFor("APPOINTMENT").GetDataObjectListForIntervalAsync(new[] { 7, 9 }, start, end);

            var query = Assert.Single(_intervalQueries);
            Assert.Equal("APPOINTMENT", query[0].ToString());
            Assert.Equal(start, query[1]);
            Assert.Equal(end, query[2]);
            Assert.Equal("START_DT", query[3]);
            // The Open server's appointments: the whole-day and recurrence fields, without the sync state.
            var fields = ((IEnumerable<FieldName>)query[5]).Select(field => field.ToString()).ToList();
            Assert.Contains("WHOLEDAY", fields);
            Assert.Contains("PERIODSCHEME", fields);
            Assert.DoesNotContain("SYNCSTATE", fields);
            var teamFilter = (TeamFilter)query[6];
            Assert.True(teamFilter.ContainsSystemEntry(TeamFilterSystemEntry.LoggedInUser));
            Assert.False(teamFilter.ContainsSystemEntry(TeamFilterSystemEntry.PublicRecords));
            // The oids are sorted first, so the filter's internal order does not matter.
            Assert.Equal(new[] { 7, 9 }, teamFilter.GetPermissionOwnerOids().OrderBy(oid => oid));
            // A record the team filter returns twice is kept once.
            Assert.Equal(new[] { "A", "B" }, Assert.Single(_wrappedLists).Objects.Select(record => record.GGUID));
        }

        [Fact]
        public async Task WithoutChosenUsersThePublicRecordsAreLoadedAndUnknownTypesHaveNoStrategy()
        {
            // HOLIDAY with an empty user array: no chosen users, so the public records should be
            // added to the filter.
            await _repository.GetStrategyFor("HOLIDAY").GetDataObjectListForIntervalAsync(new int[0], DateTime.Today, DateTime.Today);

            var teamFilter = (TeamFilter)Assert.Single(_intervalQueries)[6];
            Assert.True(teamFilter.ContainsSystemEntry(TeamFilterSystemEntry.LoggedInUser));
            Assert.True(teamFilter.ContainsSystemEntry(TeamFilterSystemEntry.PublicRecords));
            Assert.Contains("CASTWPERMISSIONSTATUS", ((IEnumerable<FieldName>)_intervalQueries[0][5]).Select(field => field.ToString()));
            // An unregistered type yields null from `GetStrategyFor` rather than an exception.
            Assert.Null(_repository.GetStrategyFor("TASK"));
        }
    }

    /// <summary>
    /// The older shell's vCard parser (VCard/VCardParser): images by vCard version, the country code by address type.
    /// </summary>
    public class DslViewModelOlderVCardParserTests
    {
        /// <summary>
        /// Names GWBRANCH as the branch field, which `CreateParser` adds to the stub address type
        /// with an empty value list.
        /// </summary>
        private class BranchFieldNameProvider : IServerFieldNameProvider
        {
            public string BranchDatabaseFieldName => "GWBRANCH";
        }

        private static VCardParser CreateParser()
        {
            var repository = new ObjectTypeDefinitionRepository();
            // The stub repository starts with only the address type, so every field the parser can
            // fill is added on the lines that follow.
            repository.ConfigureStubObjectTypeDefinitions(new[] { ObjectTypeNames.Address });
            var address = repository.ResolveByObjectTypeName(ObjectTypeNames.Address);
            address.AddField(new FieldDefinition("NAME", FieldType.String));
            address.AddField(new FieldDefinition("GWBRANCH", FieldType.String) { PossibleValues = PossibleValues.Empty });
            return new VCardParser(repository, new VCardPreprocessor(), new BranchFieldNameProvider());
        }

        [Fact]
        public void ImagesFollowTheVersionAndTheCountryCodeGoesToTheFieldOfItsAddressType()
        {
            // A 4.0 card with a data-URI photo, a business card image and a country code carrying
            // the POSTAL address type.
            var v4 = CreateParser().ParseVCardFromString(
                "BEGIN:VCARD\r\nVERSION:4.0\r\nN:Muster;Erika\r\nPHOTO:data:image/png;base64,iVBORw0K\r\n" +
                "X-ZALDETOR-BUSINESSCARDIMG:data:image/jpeg;base64,/9j/4AAQ\r\nX-ZALDETOR-COUNTRYCODE;POSTAL:AT\r\nEND:VCARD\r\n");

            Assert.Equal(VCardImageType.Base64, v4.ProfileImage.Type);
            Assert.Equal("image/png", v4.ProfileImage.MimeType);
            // `MimeType` is the part between "data:" and ";", `Content` the part after "base64,".
            Assert.Equal("iVBORw0K", v4.ProfileImage.Content);
            Assert.Equal("image/jpeg", v4.BusinessCardImage.MimeType);
            // The POSTAL country code is stored in the COUNTRY2 field.
            Assert.Equal("AT", v4.Fields["COUNTRY2"]);

            // A 3.0 card: the photo is a URI, and the country code has no address type.
            var v3 = CreateParser().ParseVCardFromString(
                "BEGIN:VCARD\r\nVERSION:3.0\r\nN:Muster;Erika\r\nPHOTO;VALUE=URI:https://example.org/erika.png\r\n" +
                "X-ZALDETOR-BUSINESSCARDIMG:data:image/jpeg;base64,/9j/4AAQ\r\nX-ZALDETOR-COUNTRYCODE:AT\r\nEND:VCARD\r\n");

            Assert.Equal(VCardImageType.Uri, v3.ProfileImage.Type);
            Assert.Equal("https://example.org/erika.png", v3.ProfileImage.Content);
            // Before 4.0 the business card image is dropped, and a country code without an address type goes nowhere.
            Assert.Null(v3.BusinessCardImage);
            Assert.DoesNotContain(v3.Fields.Keys, field => field.ToString().StartsWith("COUNTRY"));
            Assert.Equal("Muster", v3.Fields["NAME"]);
        }
    }

    /// <summary>
    /// The older shell's synchronization lifecycle handler: coming to the foreground runs a full background sync once thirty minutes
    /// have passed since the last one, with offline data on and a network the settings allow.
    /// </summary>
    public class DslViewModelSynchronizationLifecycleTests
    {
        /// <summary>
        /// A plain holder; the test changes `Value` between calls and expects the handler to see
        /// the new value.
        /// </summary>
        private class ValueSetting<T> : ISetting<T>
        {
            public T Value { get; set; }
        }

        private readonly List<SyncConfig> _queued = new List<SyncConfig>();
        private readonly ValueSetting<long> _lastSynced = new ValueSetting<long>();
        private readonly ValueSetting<bool> _offlineEnabled = new ValueSetting<bool> { Value = true };
        /// <summary>
        /// The fixed clock makes the 29- and 30-minute offsets below exact.
        /// </summary>
        private readonly DateTime _now = new DateTime(2026, 12, 14, 10, 0, 0);
        /// <summary>
        /// The fakes capture this field, so changing it changes their answers on the next call.
        /// </summary>
        private NetworkConnectionType _network = NetworkConnectionType.WiFi;

        private SynchronizationLifecycleHandler CreateHandler()
        {
            var (synchronizationManager, synchronizationFake) = Fake<ISynchronizationManager>.Create();
            synchronizationFake.Answers["QueueSync"] = args =>
            {
                _queued.Add((SyncConfig)args[0]);
                return Task.CompletedTask;
            };
            var (applicationStates, statesFake) = Fake<IApplicationStates>.Create();
            statesFake.Answers["get_LastSyncedTimestamp"] = _ => _lastSynced;
            var (deviceInfo, deviceFake) = Fake<IDeviceInfoProvider>.Create();
            deviceFake.Answers["get_NetworkConnectionAvailable"] = _ => _network != NetworkConnectionType.None;
            // Compares by the enum's order, so "at least" follows how `NetworkConnectionType`
            // ranks its members.
            deviceFake.Answers["IsNetworkConnectionAtLeast"] = args => _network >= (NetworkConnectionType)args[0];
            var (clock, clockFake) = Fake<IDateTimeInfoProvider>.Create();
            clockFake.Answers["get_Now"] = _ => _now;
            var (timer, timerFake) = Fake<IAsyncTimer>.Create();
            // No-op timer answers let the handler subscribe to and start its timer without
            // anything ever firing.
            timerFake.Answers["add_TimerAction"] = _ => null;
            timerFake.Answers["Start"] = _ => null;
            timerFake.Answers["Stop"] = _ => null;
            var (timerFactory, timerFactoryFake) = Fake<ITimerFactory>.Create();
            timerFactoryFake.Answers["CreateAsyncTimer"] = _ => timer;
            var (settings, settingsFake) = Fake<ISettings>.Create();
            settingsFake.Answers["get_OfflineEnabled"] = _ => _offlineEnabled;
            // A new setting holds false, so mobile sync stays off and a mobile network should not
            // be allowed.
            settingsFake.Answers["get_MobileSyncEnabled"] = _ => new ValueSetting<bool>();
            var (dialogManager, _) = Fake<IDialogManager>.Create();

            return new SynchronizationLifecycleHandler(synchronizationManager, applicationStates, deviceInfo, clock, timerFactory, settings, dialogManager);
        }

        [Fact]
        public async Task ForegroundSyncsOnlyAfterTheIntervalOnAnAllowedNetworkWithOfflineDataOn()
        {
            var handler = CreateHandler();

            // 29 minutes since the last sync is under the interval, so nothing is queued.
            _lastSynced.Value = _now.AddMinutes(-29).Ticks;
            await handler.OnAppMainGetIntoForegroundAsync();
            Assert.Empty(_queued);

            // Exactly 30 minutes is enough: the interval check includes its bound.
            _lastSynced.Value = _now.AddMinutes(-30).Ticks;
            await handler.OnAppMainGetIntoForegroundAsync();
            var config = Assert.Single(_queued);
            Assert.Equal(SyncType.Full, config.Type);
            Assert.Equal(SyncScope.Full, config.Scope);
            Assert.Equal(SyncTrigger.Background, config.Trigger);

            // A mobile network without the mobile sync setting, or offline data switched off, queues nothing.
            _network = NetworkConnectionType.Mobile;
            await handler.OnAppMainGetIntoForegroundAsync();
            _network = NetworkConnectionType.WiFi;
            _offlineEnabled.Value = false;
            await handler.OnAppMainGetIntoForegroundAsync();
            // Still one entry: neither the mobile-network call nor the offline-off call queued a
            // sync.
            Assert.Single(_queued);
        }
    }
}
