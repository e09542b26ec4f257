/*
 * Builds one address record through the test factory and hands it to a DataObjectFavorizer whose
 * local backend, server-feature set, time-frame provider and sync manager are fakes that log what
 * they receive. Each test sets whether the OpenSyncOffline feature is available, then favorizes or
 * unfavorizes the record and checks what was saved, what sync was queued and which backend members
 * were called. xUnit builds a new instance of the class for each test, so the lists and the
 * feature flag start fresh every time.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.FavoriteMarker;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Listener;
using DorvaLin.Core.Framework.Data.Suggestion.Provider;
using DorvaLin.Core.Storage.Common.Backend;
using DorvaLin.Core.Storage.Common.Sync;
using DorvaLin.Core.Storage.LegacySync;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Synchronization;
using Xunit;

namespace DorvaLin.Tests
{
    /// <summary>
    /// Favorizing a record through the DataObjectFavorizer (the one 021 registers), on a record built by the real
    /// CoreDataObjectFactory, against a local backend and sync manager that record what they are asked.
    /// </summary>
    public class DslViewModelFavoriteTests
    {
        /// <summary>
        /// Settable feature: the fake feature set returns this one instance on every read, so a
        /// test can flip availability after the favorizer has been built and the favorizer sees the
        /// new value.
        /// </summary>
        private sealed class Feature : IServerFeature
        {
            public bool IsAvailable { get; set; }
        }

        /// <summary>
        /// Every object handed to UpdateDataObject, in call order; Assert.Single later demands
        /// exactly one save.
        /// </summary>
        private readonly List<ISavingDataObject> _updated = new List<ISavingDataObject>();
        /// <summary>
        /// Refers to the fake backend's own call list, not a copy, so it reflects every call made
        /// after construction.
        /// </summary>
        private readonly List<string> _localCalls;
        /// <summary>
        /// Every SyncConfig handed to QueueSync, in order; the order matters to the open-sync test,
        /// which expects the push before the pull.
        /// </summary>
        private readonly List<SyncConfig> _queued = new List<SyncConfig>();
        private readonly Feature _openSyncOffline = new Feature();
        private readonly DataObjectFavorizer _favorizer;
        private readonly ICoreDataObject _address;

        public DslViewModelFavoriteTests()
        {
            var definitions = new ObjectTypeDefinitionRepository();
            definitions.ConfigureStubObjectTypeDefinitions(new ObjectTypeName[] { "ADDRESS" });
            var factory = TestRecords.Factory(definitions);
            var stored = new DataObject((ObjectTypeName) "ADDRESS");
            stored.SetField(FieldNames.Gguid, "0x0123456789ABCDEF0123456789ABCDEF");
            definitions.TryGetObjectType("ADDRESS", out ObjectType addressType);
            _address = factory.Create(stored, addressType);

            var local = DslViewModelAddressDuplicateCheckTests.Fake<ILocalBackend>.Create();
            _localCalls = local.Fake.Calls;
            // Records the saving object, then answers with an already completed task carrying a
            // null tag.
            local.Fake.Answers["UpdateDataObject"] = args =>
            {
                _updated.Add((ISavingDataObject) args[0]);
                return Task.FromResult<DataObjectTag>(null);
            };
            // Both removals complete at once so Unfavorize can run to its end; the third test
            // checks that these two names, in this order, are the only backend calls.
            local.Fake.Answers["RemoveDataObject"] = args => Task.CompletedTask;
            local.Fake.Answers["RemoveOfflineFiles"] = args => Task.CompletedTask;

            var features = DslViewModelAddressDuplicateCheckTests.Fake<IServerFeatureSet>.Create();
            // Property getters are answered under their "get_" member name; this one hands back
            // the shared _openSyncOffline instance.
            features.Fake.Answers["get_OpenSyncOffline"] = args => _openSyncOffline;

            // No object type is synced by time frame here.
            var timeFrame = DslViewModelAddressDuplicateCheckTests.Fake<ITimeFrameSyncInfoProvider>.Create();
            timeFrame.Fake.Answers["GetActiveObjectTypes"] = args => Enumerable.Empty<ObjectTypeName>();

            var sync = DslViewModelAddressDuplicateCheckTests.Fake<ISynchronizationManager>.Create();
            // WhenFinishedAsync completes immediately, so awaiting it never blocks the favorizer.
            sync.Fake.Answers["WhenFinishedAsync"] = args => Task.CompletedTask;
            sync.Fake.Answers["QueueSync"] = args =>
            {
                _queued.Add((SyncConfig) args[0]);
                return Task.CompletedTask;
            };

            _favorizer = new DataObjectFavorizer(null, local.Instance, features.Instance, null, timeFrame.Instance, sync.Instance);
        }

        [Fact]
        public async Task Favorize_WithoutOpenSync_StoresTheFlagLocallyOnly()
        {
            _openSyncOffline.IsAvailable = false;

            Assert.True(await _favorizer.Favorize(_address));

            var saved = Assert.Single(_updated);
            Assert.True(saved.IsFavorite);
            Assert.Equal(-1, saved.MaxJournalId);
            Assert.True(_address.WrappedDataObject.IsFavorite);
            // With the feature off, the flag stays local and nothing is queued for sync.
            Assert.Empty(_queued);
        }

        [Fact]
        public async Task Favorize_WithOpenSync_PushesThenPullsTheRecord()
        {
            _openSyncOffline.IsAvailable = true;

            Assert.True(await _favorizer.Favorize(_address));

            Assert.True(Assert.Single(_updated).IsFavorite);
            // Assert.Collection demands exactly two configs: first a push, then a pull, both of
            // data objects and both triggered by the favorite change.
            Assert.Collection(_queued,
                up => Assert.Equal((SyncType.Push, SyncScope.DataObjects, SyncTrigger.FavoriteChanged), (up.Type, up.Scope, up.Trigger)),
                down => Assert.Equal((SyncType.Pull, SyncScope.DataObjects, SyncTrigger.FavoriteChanged), (down.Type, down.Scope, down.Trigger)));
            Assert.True(_address.WrappedDataObject.IsFavorite);
        }

        [Fact]
        public async Task Unfavorize_WithoutOpenSync_DeletesTheRecordAndItsFilesLocally()
        {
            _openSyncOffline.IsAvailable = false;

            await _favorizer.Unfavorize(_address);

            // A record of a type not synced by time frame is removed outright; no flag is written.
            Assert.Empty(_updated);
            // Assert.Equal compares the sequences element by element, so an extra backend call
            // such as UpdateDataObject, or the two removals in the other order, fails the test.
            Assert.Equal(new[] { "RemoveDataObject", "RemoveOfflineFiles" }, _localCalls);
        }
    }
}
