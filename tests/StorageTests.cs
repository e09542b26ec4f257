/*
 * Tests the offline storage layer against real SQLite files in a temporary folder: connections and
 * transactions, metadata migrations, the database repository with its maintainers, the local
 * backend, the OpenSync synchronization process, view favorites, the offline manager, the sync
 * identity and the combined backend. Each test builds the real classes by hand and fills every
 * interface it does not exercise with a StandIn proxy. A StandIn answers from a table keyed by
 * member name, records each call and its last arguments, and turns a thrown answer into a faulted
 * task. RecordingProxy covers the few members that the offline manager and the sync identity read.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Reflection;
using DorvaLin.Core.Storage.Common.Backend;
using DorvaLin.Core.Storage.Common.Sync;
using LorleRix.Backend.Server.Feature;
using DorvaLin.Core.Base.Storage;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.Base.Setting.Server;
using DorvaLin.Core.Storage.Common;
using DorvaLin.Core.Storage.Common.Backend.Exceptions;
using DorvaLin.Core.Storage.Common.Migration;
using DorvaLin.Core.Storage.Files;
using DorvaLin.Core.Storage.LegacySync.Models;
using DorvaLin.Core.Storage.OpenSync.Database;
using DorvaLin.Core.Storage.OpenSync.Database.Serialization;
using LorleRix.Backend.Services.Dates;
using LorleRix.Backend.Session;
using LorleRix.DomainEntity.Synchronization.Operation;
using VelreRa.Storage;
using VelreRa.Util;
using FavorizationState = DorvaLin.Core.Storage.Common.FavorizationState;
using DorvaLin.Core.Storage.Databases;
using DorvaLin.Core.Storage.Databases.SQLite;
using DorvaLin.Core.Storage.Metadata.Storage.Database.Migration;
using DorvaLin.Core.Storage.Metadata.Storage.Database.Models;
using DorvaLin.Core.Storage.OpenSync.Database.Model;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Synchronization;
using Xunit;

namespace DorvaLin.Tests
{
    /// <summary>
    /// Storage on a real SQLite file in a temporary folder.
    /// </summary>
    public class StorageTests : IDisposable
    {
        /// <summary>
        /// xUnit builds one instance of the class per test, so a new folder name per instance keeps
        /// tests from sharing database files.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "dorvalin-storage-" + Guid.NewGuid().ToString("N"));

        public StorageTests()
        {
            // The folder must exist before any connection or provider writes into it.
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            // An IOException on delete is swallowed, so a file still held open does not fail a
            // test that passed; the folder then stays in the temp path.
            try
            {
                Directory.Delete(_folder, true);
            }
            catch (IOException)
            {
            }
        }

        private IDatabaseConnection OpenConnection(string fileName)
        {
            // Each call makes a new connection on the named file, so two calls with the same name
            // reach the same database.
            return new SQLiteConnectionFactory().Create(Path.Combine(_folder, fileName));
        }

        [Fact]
        public async Task DataObjectIsStoredAndQueriedBackAfterReopeningTheFile()
        {
            var connection = OpenConnection("opensync.db");
            // The table is created in its own transaction before the inserts below use it.
            await connection.RunInTransactionAsync(transaction => transaction.CreateTable<OpenSyncDataObject>());

            // InsertAsync reports success as true, which is checked on the first and second
            // inserts.
            Assert.True(await connection.InsertAsync(new OpenSyncDataObject
            {
                ObjectTypeName = "ADDRESS", Gguid = "0A1", Content = "{\"NAME\":\"Miller\"}", ChangeType = SyncOperationType.Create
            }));
            // The same record id under another type is another record.
            Assert.True(await connection.InsertAsync(new OpenSyncDataObject { ObjectTypeName = "APPOINTMENT", Gguid = "0A1", Content = "{}" }));
            // Type and id together are unique: a second insert is refused, not thrown.
            Assert.False(await connection.InsertAsync(new OpenSyncDataObject { ObjectTypeName = "ADDRESS", Gguid = "0A1", Content = "{}" }));
            // After closing, this connection object no longer reaches the file, as the next assert
            // shows.
            await connection.CloseAsync();

            // A closed connection answers nothing instead of reopening the file.
            Assert.Null(await connection.QueryFirstOrDefaultAsync<OpenSyncDataObject>(entry => entry.Gguid == "0A1"));

            // A new connection on the same file proves that the rows were written to disk, not
            // only held by the first connection.
            var reopened = OpenConnection("opensync.db");
            var stored = await reopened.QueryFirstOrDefaultAsync<OpenSyncDataObject>(
                entry => entry.ObjectTypeName == "ADDRESS" && entry.Gguid == "0A1");
            Assert.Equal("{\"NAME\":\"Miller\"}", stored.Content);
            Assert.Equal(SyncOperationType.Create, stored.ChangeType);
            // The count is 2: the ADDRESS and APPOINTMENT rows share the id, and the refused third
            // insert added nothing.
            Assert.Equal(2, await reopened.CountAsync<OpenSyncDataObject>(entry => entry.Gguid == "0A1"));

            // Sorting by type name in descending order puts APPOINTMENT before ADDRESS, since P
            // comes after D at the second letter; Take(1) keeps only that row.
            var firstByType = await reopened.QueryAsync<OpenSyncDataObject>(query =>
                query.OrderBy(entry => entry.ObjectTypeName, SortOrderDirection.Descending).Take(1));
            Assert.Equal("APPOINTMENT", firstByType.Single().ObjectTypeName);
            await reopened.CloseAsync();
        }

        [Fact]
        public async Task FailingTransactionIsRolledBackAndReported()
        {
            // The file name repeats across tests, but each test has its own folder, so this is a
            // new file.
            var connection = OpenConnection("opensync.db");
            await connection.RunInTransactionAsync(transaction => transaction.CreateTable<OpenSyncDataObject>());

            // The exception thrown inside the callback comes out wrapped as a
            // DatabaseConnectionException, not as the InvalidOperationException itself.
            await Assert.ThrowsAsync<DatabaseConnectionException>(() => connection.RunInTransactionAsync(transaction =>
            {
                // This insert succeeds inside the transaction, so only a rollback can remove it
                // again.
                transaction.Insert(new OpenSyncDataObject { ObjectTypeName = "ADDRESS", Gguid = "1", Content = "{}" });
                throw new InvalidOperationException("stop");
            }));

            // A count of zero shows that the insert made before the throw was rolled back.
            Assert.Equal(0, await connection.CountAsync<OpenSyncDataObject>());
            await connection.CloseAsync();
        }

        [Fact]
        public async Task MetadataMigrationsRunInOrderFromTheStoredVersion()
        {
            // Builds a metadata database as an older app left it: the stored version is 13, with
            // one apps row and one settings row.
            var connection = OpenConnection("metadata.db");
            await connection.RunInTransactionAsync(transaction =>
            {
                transaction.CreateTable<DatabaseInternal>();
                transaction.CreateTable<MetadataInformation>();
                // InsertOrReplace keeps a single version row; the migrations below read and
                // advance it.
                transaction.InsertOrReplace(new DatabaseInternal { Version = 13 });
                transaction.Insert(new MetadataInformation { Type = MetadataType.CraftyApps, SubType = "", Content = "{}" });
                transaction.Insert(new MetadataInformation { Type = MetadataType.Settings, SubType = "GeneralSettings", Content = "{}" });
            });

            // 13 -> 14 removes the stored apps and keeps everything else.
            await connection.RunInTransactionAsync(transaction => new RemoveAppsJsonMigration().Execute(transaction));
            // Only the settings row may be left after the apps row is removed.
            var left = await connection.QueryAsync<MetadataInformation>();
            Assert.Equal(MetadataType.Settings, left.Single().Type);
            // The step moves the stored version from 13 to 14.
            Assert.Equal(14, (await connection.QueryFirstOrDefaultAsync<DatabaseInternal>()).Version);

            // A step that already ran does nothing the second time.
            await connection.RunInTransactionAsync(transaction => new RemoveAppsJsonMigration().Execute(transaction));
            // The version stays at 14 after the repeat, so the step neither ran again nor moved
            // the version further.
            Assert.Equal(14, (await connection.QueryFirstOrDefaultAsync<DatabaseInternal>()).Version);

            // A step whose start version was never reached refuses to run.
            var error = await Assert.ThrowsAsync<DatabaseConnectionException>(() =>
                connection.RunInTransactionAsync(transaction => new DropFileInformationTableMigration().Execute(transaction)));
            // The ordering error travels as the inner exception of the connection's wrapper.
            Assert.IsType<InvalidMigrationOrderException>(error.InnerException);
            // The refused step left the stored version as it was.
            Assert.Equal(14, (await connection.QueryFirstOrDefaultAsync<DatabaseInternal>()).Version);
            await connection.CloseAsync();
        }

        /// <summary>
        /// The session's storage as the app joins it: the database repository opens each database
        /// file from the session folders and maintains it before handing it out.
        /// </summary>
        private SQLiteDatabaseRepository CreateRepository(out StorageItemRepository storageItems)
        {
            // Both storage providers share the test's root folder, so the session folders and the
            // storage items' database files all lie under it and are removed by Dispose.
            var session = new FolderSession(new TempStorageProvider(_folder));
            storageItems = new StorageItemRepository(new TempStorageProvider(_folder), session, null, null);
            var dataObjectUtil = new OfflineDataObjectUtil(new OpenBackendDateTimeHandler(new BackendSession(null, null)));
            // The repository runs the metadata maintainer and the OpenSync maintainer on the
            // databases it opens; the OpenSync maintainer is given the storage items, which the
            // legacy-move test relies on.
            return new SQLiteDatabaseRepository(session, storageItems, new SQLiteConnectionFactory(), new MetadataDatabaseMaintainer(),
                new OpenSyncDatabaseMaintainer(storageItems, new DateTimeInfoProvider(), dataObjectUtil));
        }

        [Fact]
        public async Task DataObjectStoredThroughTheLocalBackendIsQueriedBackAndQueuedForSync()
        {
            // The storage item repository is not needed here, so it is discarded.
            var repository = CreateRepository(out _);
            // The setting storage is keyed to one user section; Settings below keeps its values in
            // a separate memory store.
            var session = new FolderSession(new TempStorageProvider(_folder), new SettingStorageProvider(new MemoryValueStorage()).GetForSection("user1"));
            var settings = new Settings(new SettingStorageProvider(new MemoryValueStorage()), session);
            var features = StandIn.Create<IServerFeatureSet>();
            // Uncommitted data objects are reported as not queryable on this server.
            StandIn.Of(features).Answers["get_CanQueryUncommittedDataObjects"] = args => StandIn.Feature(false);
            // The sync handler and the record handler share one repository, so the changes that
            // the records write are the ones GetChangesForSync reads.
            var sync = new SyncDatabaseHandler(repository, new DateTimeInfoProvider());
            var records = new DataObjectDatabaseHandler(repository, StandIn.Create<LorleRix.Backend.Services.Querying.Modifiers.IQueryModifierService>(),
                new OfflineDataObjectUtil(new OpenBackendDateTimeHandler(new BackendSession(null, null))), session, features,
                StandIn.Create<DorvaLin.Core.DSL.Model.IObjectTypeDefinitionRepository>(), StandIn.Create<LorleRix.Backend.Services.Linking.IBackendLinkHandler>(),
                sync, StandIn.Create<DorvaLin.Core.Storage.Common.DatabaseHandler.ILinkDatabaseHandler>(), StandIn.Create<DorvaLin.Core.Storage.Common.Calculators.ILocalCalculators>());
            // The backend checks the settings passed last before it answers, as the next assert
            // shows.
            ILocalBackend backend = new DatabaseBackend(records, new ViewObjectDatabaseHandler(repository), StandIn.Create<DorvaLin.Core.Storage.Common.DatabaseHandler.ILinkDatabaseHandler>(),
                StandIn.Create<DorvaLin.Core.Storage.Common.DatabaseHandler.ILinkHierarchyDatabaseHandler>(), sync,
                StandIn.Create<DorvaLin.Core.Storage.Common.DatabaseHandler.ISalesListDatabaseHandler>(), StandIn.Create<DorvaLin.Core.Storage.Files.Offline.IOfflineFileRepository>(),
                StandIn.Create<DorvaLin.Core.Storage.Common.Calculators.ILocalCalculators>(), settings);

            // The local store answers only while offline mode is on.
            await Assert.ThrowsAsync<OfflineNotEnabledException>(() => backend.GetDataObjectList("ADDRESS"));
            // From here on the local store answers.
            settings.OfflineEnabled.Value = true;

            // Created offline: a new id, readable at once, waiting to be sent.
            var created = new DataObject("ADDRESS");
            // The created record has no id; the backend assigns one, which comes back in the tag.
            created.SetField("NAME", "Miller");
            var tag = await backend.CreateDataObject(created);
            Assert.NotNull(tag.GGUID);
            Assert.Equal("Miller", (await backend.GetDataObject("ADDRESS", tag.GGUID)).GetField<string>("NAME"));
            // A record created offline stays pending until a sync sends it.
            Assert.True(await backend.IsDataObjectCreatePending("ADDRESS", tag.GGUID));

            // Created on the server first: stored under the server's id with nothing to send.
            var serverGuid = new GUID("0C1000000000000000000000000000C1");
            var fromServer = new DataObject("ADDRESS");
            fromServer.SetField("NAME", "Baker");
            // A record stored as created on the server keeps the given id and queues nothing.
            await backend.StoreCreatedDataObject(fromServer, serverGuid);
            Assert.False(await backend.IsDataObjectCreatePending("ADDRESS", serverGuid));
            // Both records are listed and sorted by name, which makes the order fixed for the
            // comparison.
            Assert.Equal(new[] { "Baker", "Miller" }, (await backend.GetDataObjectList("ADDRESS")).Objects.Select(o => o.GetField<string>("NAME")).OrderBy(n => n));

            // An offline edit is read back and queued next to the create; a deleted record is gone.
            var edited = await backend.GetDataObject("ADDRESS", serverGuid);
            edited.SetField("NAME", "Baker Ltd");
            // The update is applied to the server's record, which has no pending create.
            await backend.UpdateDataObject(edited);
            Assert.Equal("Baker Ltd", (await backend.GetDataObject("ADDRESS", serverGuid)).GetField<string>("NAME"));
            // Two changes are queued: the offline create of the first record and the update of the
            // server's record. Storing the server-created record added none.
            Assert.Equal(2, (await sync.GetChangesForSync()).Count());
            // The record is deleted through the object just read back, so the delete gets its
            // current state.
            await backend.DeleteDataObject(await backend.GetDataObject("ADDRESS", tag.GGUID));
            await Assert.ThrowsAsync<OfflineNotFoundException>(() => backend.GetDataObject("ADDRESS", tag.GGUID));
            // Only the server's record is left.
            Assert.Single((await backend.GetDataObjectList("ADDRESS")).Objects);
            // The databases are closed so Dispose can delete their files.
            await repository.CloseDatabasesAsync();
        }

        [Fact]
        public async Task OpenSyncStepUploadsLocalChangesAndAppliesTheServerOperations()
        {
            // The repository opens the OpenSync database that both the record handler and the sync
            // process work on.
            var repository = CreateRepository(out _);
            var session = new FolderSession(new TempStorageProvider(_folder));
            var features = StandIn.Create<IServerFeatureSet>();
            StandIn.Of(features).Answers["get_CanQueryUncommittedDataObjects"] = args => StandIn.Feature(false);
            var sync = new SyncDatabaseHandler(repository, new DateTimeInfoProvider());
            var links = StandIn.Create<DorvaLin.Core.Storage.Common.DatabaseHandler.ILinkDatabaseHandler>();
            // No link changes are reported, so the step only has data objects to send.
            StandIn.Of(links).Answers["GetChangedLinks"] = args => new List<OpenSyncLink>();
            var records = new DataObjectDatabaseHandler(repository, StandIn.Create<LorleRix.Backend.Services.Querying.Modifiers.IQueryModifierService>(),
                new OfflineDataObjectUtil(new OpenBackendDateTimeHandler(new BackendSession(null, null))), session, features,
                StandIn.Create<DorvaLin.Core.DSL.Model.IObjectTypeDefinitionRepository>(), StandIn.Create<LorleRix.Backend.Services.Linking.IBackendLinkHandler>(),
                sync, links, StandIn.Create<DorvaLin.Core.Storage.Common.Calculators.ILocalCalculators>());
            var files = StandIn.Create<DorvaLin.Core.Storage.Files.Offline.IOfflineFileRepository>();
            // The file repository hands out an empty record file proxy, so the file part of the
            // step finds nothing to do.
            StandIn.Of(files).Answers["get_RecordFiles"] = args => StandIn.Create<DorvaLin.Core.Storage.Files.Offline.IOfflineRecordFileRepository>();
            var syncIds = StandIn.Create<DorvaLin.Core.Storage.OpenSync.ISyncIdFactory>();
            // Each step gets the same fixed sync id.
            StandIn.Of(syncIds).Answers["Create"] = args => new SyncId { Id = "S1" };

            // Local state: one record created offline, one the server will delete.
            var localTag = await records.CreateDataObject(new DataObject("ADDRESS"));
            var deletedGuid = new GUID("0D2000000000000000000000000000D2");
            // This record is stored as coming from the server, so it has no pending change and
            // only the server's delete below removes it.
            await records.StoreCreatedDataObject(new DataObject("ADDRESS"), deletedGuid);

            // The server (one page each, numbered from 1): page 1 creates one record and deletes
            // the other; the counter pass acknowledges the local create.
            var serverRecord = new DataObject("ADDRESS") { ETag = "e7" };
            // The server record carries its id as a field, matching the RecordId of the create
            // operation.
            serverRecord.SetField(FieldNames.Gguid, "0D1000000000000000000000000000D1");
            serverRecord.SetField("NAME", "Server");
            var server = StandIn.Create<LorleRix.Backend.IOnlineBackend>();
            var uploaded = new List<SyncChangeBase>();
            var acknowledged = new List<SyncResult>();
            // Returns an empty configuration, so the step goes on with its defaults.
            StandIn.Of(server).Answers["InitializeSynchronization"] = args => new SyncConfiguration();
            // The second argument is the list of changes sent up; it is collected to count what
            // was uploaded.
            StandIn.Of(server).Answers["UploadChangesForSynchronization"] = args => { uploaded.AddRange((IEnumerable<SyncChangeBase>)args[1]); return null; };
            // The second argument is the page number. Pages start at 1 here, and any other page is
            // answered with null.
            StandIn.Of(server).Answers["RequestActionsFromSynchronization"] = args => (int)args[1] != 1 ? null : new SyncOperationSet
            {
                TotalPages = 1,
                Operations = new SyncOperationBase[]
                {
                    new DataObjectSyncOperation { OperationId = "0E1000000000000000000000000000E1", OperationType = SyncOperationType.Create, ObjectTypeName = "ADDRESS", RecordId = "0D1000000000000000000000000000D1", DataObject = serverRecord },
                    new DataObjectSyncOperation { OperationId = "0E2000000000000000000000000000E2", OperationType = SyncOperationType.Delete, ObjectTypeName = "ADDRESS", RecordId = deletedGuid.ToString() },
                }
            };
            // The counter pass answers the local create with an acknowledge for its id.
            StandIn.Of(server).Answers["RequestCounterActionsFromSynchronization"] = args => (int)args[1] != 1 ? null : new SyncOperationSet
            {
                TotalPages = 1,
                Operations = new SyncOperationBase[]
                {
                    new DataObjectSyncOperation { OperationId = "0E3000000000000000000000000000E3", OperationType = SyncOperationType.Acknowledge, ObjectTypeName = "ADDRESS", RecordId = localTag.GGUID.ToString() },
                }
            };
            // Collects the results that the step sends back for the operations it applied.
            StandIn.Of(server).Answers["AcknowledgeActionsToSynchronization"] = args => { acknowledged.AddRange((IEnumerable<SyncResult>)args[1]); return null; };

            // The real record, view and sync handlers work on the test database; every other
            // dependency is a proxy.
            var process = new DorvaLin.Core.Storage.OpenSync.OpenSyncSynchronizationProcess(server, records, new ViewObjectDatabaseHandler(repository), sync, links,
                StandIn.Create<DorvaLin.Core.Storage.Common.DatabaseHandler.ISalesListDatabaseHandler>(), StandIn.Create<DorvaLin.Core.Base.Interface.DeviceInfo.IDeviceInfoProvider>(),
                files, syncIds, StandIn.Create<DorvaLin.Core.Storage.Files.Document.IDocumentFileRepository>(),
                StandIn.Create<DorvaLin.Core.Base.Interface.IDeviceDependentSizeCalculator>(), features, StandIn.Create<IApplicationStates>());

            // A full step runs upload, server operations, counter operations and acknowledgement
            // against the proxy server.
            Assert.True(await process.Sync(SyncType.Full));

            // The local create went up; the server's create and delete are in the local store and
            // both are answered; the acknowledged create is no longer pending.
            Assert.Single(uploaded);
            // The server's create is now readable locally under the server's id, with the server's
            // name.
            Assert.Equal("Server", (await records.GetDataObject(new GUID("0D1000000000000000000000000000D1"), "ADDRESS")).GetField<string>("NAME"));
            // The server's delete removed the local copy.
            await Assert.ThrowsAsync<OfflineNotFoundException>(() => records.GetDataObject(deletedGuid, "ADDRESS"));
            // Exactly the create and the delete are answered, sorted by operation id; the counter
            // pass's acknowledge is not answered back.
            Assert.Equal(new[] { "0E1000000000000000000000000000E1", "0E2000000000000000000000000000E2" }, acknowledged.Select(result => result.OperationId.ToString()).OrderBy(id => id));
            // The counter acknowledge cleared the pending create, so nothing is left to send.
            Assert.False(await sync.IsDataObjectCreatePending("ADDRESS", localTag.GGUID));
            Assert.False(await sync.HasPendingChanges());
            await repository.CloseDatabasesAsync();
        }

        [Fact]
        public async Task OpenSyncStepWithoutLinkChangesStoresTheSyncTimeSoTheNextStepIsNotInitial()
        {
            // This repository is only used for the sync metadata; every handler the step would
            // write records through is a proxy.
            var repository = CreateRepository(out _);
            var sync = new SyncDatabaseHandler(repository, new DateTimeInfoProvider());
            var links = StandIn.Create<DorvaLin.Core.Storage.Common.DatabaseHandler.ILinkDatabaseHandler>();
            // No link changes are reported on either step.
            StandIn.Of(links).Answers["GetChangedLinks"] = args => new List<OpenSyncLink>();
            var syncIds = StandIn.Create<DorvaLin.Core.Storage.OpenSync.ISyncIdFactory>();
            StandIn.Of(syncIds).Answers["Create"] = args => new SyncId { Id = "S1" };
            var server = StandIn.Create<LorleRix.Backend.IOnlineBackend>();
            StandIn.Of(server).Answers["InitializeSynchronization"] = args => new SyncConfiguration();
            // Answers the call that a step uses when a previous sync time is already stored.
            StandIn.Of(server).Answers["StartSynchronization"] = args => new SyncConfiguration();
            // Each request gets a single page without operations, so both steps end without
            // applying anything.
            StandIn.Of(server).Answers["RequestActionsFromSynchronization"] = args => new SyncOperationSet { TotalPages = 1, Operations = new SyncOperationBase[0] };
            StandIn.Of(server).Answers["RequestCounterActionsFromSynchronization"] = args => new SyncOperationSet { TotalPages = 1, Operations = new SyncOperationBase[0] };
            // Only the sync handler is real here, because the stored sync time is what this test
            // checks.
            var process = new DorvaLin.Core.Storage.OpenSync.OpenSyncSynchronizationProcess(server, StandIn.Create<DorvaLin.Core.Storage.Common.DatabaseHandler.IDataObjectDatabaseHandler>(),
                StandIn.Create<DorvaLin.Core.Storage.Common.DatabaseHandler.IViewObjectDatabaseHandler>(), sync, links,
                StandIn.Create<DorvaLin.Core.Storage.Common.DatabaseHandler.ISalesListDatabaseHandler>(), StandIn.Create<DorvaLin.Core.Base.Interface.DeviceInfo.IDeviceInfoProvider>(),
                StandIn.Create<DorvaLin.Core.Storage.Files.Offline.IOfflineFileRepository>(), syncIds, StandIn.Create<DorvaLin.Core.Storage.Files.Document.IDocumentFileRepository>(),
                StandIn.Create<DorvaLin.Core.Base.Interface.IDeviceDependentSizeCalculator>(), StandIn.Create<IServerFeatureSet>(), StandIn.Create<IApplicationStates>());

            // Two steps without link changes: only the first one initializes the server session.
            Assert.True(await process.Sync(SyncType.Full));
            // The second step runs on the same database as the first.
            Assert.True(await process.Sync(SyncType.Full));

            // The calls are kept in order, so this proves one initialize on the first step and one
            // start on the second; the second step therefore saw the stored sync time.
            Assert.Equal(new[] { "InitializeSynchronization", "StartSynchronization" }, StandIn.Of(server).Calls.Where(call => call == "InitializeSynchronization" || call == "StartSynchronization"));
            await repository.CloseDatabasesAsync();
        }

        [Fact]
        public async Task LegacyOfflineRecordsMoveIntoTheOpenSyncDatabaseWhenItIsFirstOpened()
        {
            // The storage items are needed to find the metadata database file where the older
            // layout kept records.
            var repository = CreateRepository(out var storageItems);

            // An older app kept offline records in the metadata database.
            var legacyRecord = new DataObject("ADDRESS") { ETag = "e1" };
            // The legacy row's id, 0A1, is what the moved row is later looked up by.
            legacyRecord.SetField(FieldNames.Gguid, "0A1");
            legacyRecord.SetField("NAME", "Miller");
            var legacyFile = storageItems.MetadataDatabaseFile;
            // The folder must exist before SQLite creates the file in it.
            await legacyFile.Folder.EnsureExistsAsync();
            // A raw SQLite connection writes the old table directly, without the repository or its
            // maintainers.
            using (var legacy = new SQLite.SQLiteConnection(legacyFile.Path))
            {
                legacy.CreateTable<SerializedDataObject>();
                // The favorite flag here is expected to come out as the Favorized state after the
                // move.
                legacy.Insert(new SerializedDataObject { GGUID = "0A1", ObjectType = "ADDRESS", ETag = "e1", Favorite = true, Content = EntityJsonConverter.Serialize(legacyRecord) });
            }

            // Opening the OpenSync database for the first time runs its maintainer, which performs
            // the move.
            var openSync = await repository.GetOpenSyncDatabaseAsync();
            var moved = await openSync.Connection.QueryFirstOrDefaultAsync<OpenSyncDataObject>(entry => entry.Gguid == "0A1");
            Assert.Equal("ADDRESS", moved.ObjectTypeName);
            // The old boolean favorite flag became a favorization state.
            Assert.Equal(FavorizationState.Favorized, moved.FavorizationState);
            Assert.Equal("Miller", EntityJsonConverter.Deserialize<DataObject>(moved.Content).GetField<string>("NAME"));
            // The move counts as a sync, and the database carries its own sync identity.
            Assert.NotNull(await openSync.Connection.QueryFirstOrDefaultAsync<OpenSyncMetadata>(entry => entry.Key == "lastSyncTime"));
            // The sync identity is read from the metadata table by key.
            var syncId = (await openSync.Connection.QueryFirstOrDefaultAsync<OpenSyncMetadata>(entry => entry.Key == "syncId")).Value;
            Assert.False(string.IsNullOrWhiteSpace(syncId));
            // Closing lets the call further down open the file again.
            await repository.CloseDatabasesAsync();

            // The old table is gone, so opening again neither copies twice nor renews the identity.
            using (var legacy = new SQLite.SQLiteConnection(legacyFile.Path))
            {
                // No table info means the old table no longer exists.
                Assert.Empty(legacy.GetTableInfo(nameof(SerializedDataObject)));
            }
            var reopened = await repository.GetOpenSyncDatabaseAsync();
            // Still one record, so the second open copied nothing.
            Assert.Equal(1, await reopened.Connection.CountAsync<OpenSyncDataObject>());
            // The sync identity kept its value across the reopen.
            Assert.Equal(syncId, (await reopened.Connection.QueryFirstOrDefaultAsync<OpenSyncMetadata>(entry => entry.Key == "syncId")).Value);
            await repository.CloseDatabasesAsync();
        }

        [Fact]
        public async Task NewSessionTokenReopensEveryDatabase()
        {
            // The token is settable on FolderSession, so the test can switch sessions on the same
            // repository.
            var session = new FolderSession(new TempStorageProvider(_folder)) { Token = StandIn.Create<ISessionToken>() };
            var storageItems = new StorageItemRepository(new TempStorageProvider(_folder), session, null, null);
            var dataObjectUtil = new OfflineDataObjectUtil(new OpenBackendDateTimeHandler(new BackendSession(null, null)));
            // The repository is built here, not through CreateRepository, because this session
            // needs a token.
            var repository = new SQLiteDatabaseRepository(session, storageItems, new SQLiteConnectionFactory(), new MetadataDatabaseMaintainer(),
                new OpenSyncDatabaseMaintainer(storageItems, new DateTimeInfoProvider(), dataObjectUtil));
            // Both databases are open under the first token before the switch.
            var oldOpenSync = await repository.GetOpenSyncDatabaseAsync();
            await repository.GetMetadataDatabaseAsync();

            // After the switch the metadata database is asked for first; the open-sync one must
            // still be reopened, not handed out from the old session.
            session.Token = StandIn.Create<ISessionToken>();
            // Asking for the metadata database first is the order this test covers: the token
            // change must still make the OpenSync database reopen.
            await repository.GetMetadataDatabaseAsync();
            // A different instance means the OpenSync database was reopened for the new token.
            Assert.NotSame(oldOpenSync, await repository.GetOpenSyncDatabaseAsync());
            await repository.CloseDatabasesAsync();
        }

        [Fact]
        public async Task ServerAcknowledgementKeepsOnlyOfflineFavoriteViews()
        {
            var repository = CreateRepository(out _);
            // View objects live in the OpenSync database opened through the repository.
            var views = new ViewObjectDatabaseHandler(repository);
            var kept = new GUID("0B1000000000000000000000000000B1");
            var dropped = new GUID("0B2000000000000000000000000000B2");

            // Marking a view for offline use stores it even before its content arrives.
            await views.SetViewFavorizationState("ADDRESS", kept, FavorizationState.Favorized);
            // The second view is only in progress, which is how the acknowledgement below tells
            // the two views apart.
            await views.SetViewFavorizationState("ADDRESS", dropped, FavorizationState.FavorizationInProgress);
            Assert.Equal(FavorizationState.Favorized, await views.GetViewFavorizationState("ADDRESS", kept));
            // The view is readable at once, with only its id, before any content is stored.
            Assert.Equal(kept.ToString(), (await views.GetViewObject("ADDRESS", kept)).GGUID);
            // Only fully favorized views count as offline views.
            Assert.Equal(1, await views.GetOfflineViewCount());
            // Both views are listed with their states, in progress included.
            Assert.Equal(2, (await views.GetStateOfViewFavorites("ADDRESS")).Count);

            // The server confirms both: the favorite stays, the other one leaves the device.
            await views.AcknowledgeViewOperations(new SyncOperationBase[]
            {
                new ViewSyncOperation { RecordId = kept.ToString(), OperationType = SyncOperationType.Acknowledge },
                new ViewSyncOperation { RecordId = dropped.ToString(), OperationType = SyncOperationType.Acknowledge },
            });
            // The favorized view keeps its state after the acknowledgement.
            Assert.Equal(FavorizationState.Favorized, await views.GetViewFavorizationState("ADDRESS", kept));
            // The in-progress view drops back to not favorized.
            Assert.Equal(FavorizationState.NotFavorized, await views.GetViewFavorizationState("ADDRESS", dropped));
            // The acknowledged in-progress view was removed from the store.
            await Assert.ThrowsAsync<OfflineNotFoundException>(() => views.GetViewObject("ADDRESS", dropped));
            await repository.CloseDatabasesAsync();
        }

        [Fact]
        public async Task AcknowledgementForAViewNoLongerStoredIsSkipped()
        {
            var repository = CreateRepository(out _);
            var views = new ViewObjectDatabaseHandler(repository);
            var dropped = new GUID("0B2000000000000000000000000000B2");
            // Only this view is stored; the other id in the acknowledgement never was.
            await views.SetViewFavorizationState("ADDRESS", dropped, FavorizationState.FavorizationInProgress);

            // The first confirmed view is not on the device; the one after it still leaves.
            await views.AcknowledgeViewOperations(new SyncOperationBase[]
            {
                new ViewSyncOperation { RecordId = "0B3000000000000000000000000000B3", OperationType = SyncOperationType.Acknowledge },
                new ViewSyncOperation { RecordId = dropped.ToString(), OperationType = SyncOperationType.Acknowledge },
            });
            // The unknown id did not stop the loop: the stored view after it was still removed.
            await Assert.ThrowsAsync<OfflineNotFoundException>(() => views.GetViewObject("ADDRESS", dropped));
            await repository.CloseDatabasesAsync();
        }

        [Fact]
        public async Task SwitchingOfflineOffClearsTheLocalDataBeforeTheFlags()
        {
            // The session gets its own user section, separate from the settings store below.
            var session = new FolderSession(new TempStorageProvider(_folder), new SettingStorageProvider(new MemoryValueStorage()).GetForSection("user1"));
            var settings = new Settings(new SettingStorageProvider(new MemoryValueStorage()), session);
            // The application states are kept in a third memory store.
            var states = new ApplicationStates(new SettingStorageProvider(new MemoryValueStorage()), session);
            // The local backend records its calls, and ClearOfflineData fails while Failure is
            // set.
            var localBackend = DispatchProxy.Create<ILocalBackend, RecordingProxy>();
            var features = DispatchProxy.Create<IServerFeatureSet, RecordingProxy>();
            ((RecordingProxy)(object)features).OpenSyncOfflineAvailable = true;
            // OpenSync offline is reported as available through the feature proxy.
            var offline = new OfflineManager(features, settings, states, localBackend);

            // Dossier sync is switched on before enabling so the test can see that enabling resets
            // it.
            settings.DossierOfflineSyncEnabled.Value = true;
            // A summary from before is set so the test can see it cleared.
            states.SyncSummary.Value = new SyncOperationSummary();
            offline.EnableOffline();
            Assert.True(offline.Enabled);
            // Switching on starts without dossier types and without the old summary, on the sync framework storage.
            Assert.False(settings.DossierOfflineSyncEnabled.Value);
            // The dossier type list is empty after switching on.
            Assert.Empty(settings.DossierOfflineSyncTypes.Value);
            Assert.Null(states.SyncSummary.Value);
            // Switching on selects the sync framework storage.
            Assert.True(states.UseSyncFrameworkStorage.Value);

            // When the local data can't be cleared, offline stays on.
            states.LastSyncedTimestamp.Value = 42;
            ((RecordingProxy)(object)localBackend).Failure = new IOException("locked");
            // The failure from clearing the local data reaches the caller as the same IOException.
            await Assert.ThrowsAsync<IOException>(() => offline.DisableOfflineAsync());
            // A failed clear leaves offline mode on and the last sync time as it was, 42.
            Assert.True(offline.Enabled);
            Assert.Equal(42, states.LastSyncedTimestamp.Value);

            ((RecordingProxy)(object)localBackend).Failure = null;
            // The second attempt clears the local data and then the flags.
            await offline.DisableOfflineAsync();
            Assert.False(offline.Enabled);
            // The last sync time is reset to 0 only after a successful clear.
            Assert.Equal(0, states.LastSyncedTimestamp.Value);
            // The list holds every call on the local backend: enabling made none, and each of the
            // two disable attempts made one clear.
            Assert.Equal(new[] { "ClearOfflineData", "ClearOfflineData" }, ((RecordingProxy)(object)localBackend).Calls);
        }

        [Fact]
        public void SalesListItemKeepsAFractionalRebate()
        {
            var rebate = new DataObject("ITDREBATE");
            rebate.SetField(FieldNames.Gguid, "0C1");
            // The rebate is a decimal with a fraction, 2.5.
            rebate.SetField("REBATE", 2.5m);

            // The sales list item keeps the value as 2.5, without rounding it to a whole number.
            Assert.Equal(2.5m, new OpenSyncSalesListItem(rebate).Rebate);
        }

        [Fact]
        public void QuantityChangeWithoutPriceOrRebateKeepsThePositionPrice()
        {
            var definitions = StandIn.Create<DorvaLin.Core.DSL.Model.IObjectTypeDefinitionRepository>();
            // Every object type name resolves to the same definition.
            StandIn.Of(definitions).Answers["ResolveByObjectTypeName"] = args => new DorvaLin.Core.DSL.Model.Data.ObjectTypeDefinition("app", null);
            // The out parameter is set through args[1]; the assignment gives a non-null object, so
            // the answer is true.
            StandIn.Of(definitions).Answers["TryGetObjectTypeDefinition"] = args => (args[1] = new DorvaLin.Core.DSL.Model.Data.ObjectTypeDefinition("app", null)) != null;
            // The cache manager proxy answers every member with a default.
            var caches = StandIn.Create<DorvaLin.Core.Base.Backend.Caching.ISessionAwareCacheManager>();
            var position = new DataObject("OPPORTUNITYPOSITION");
            // The position sets a product price of 10, an adjusted price of 8, a 20 discount and a
            // quantity of 1.
            position.SetField("PRODUCTPRICE", 10m);
            position.SetField("ADJUSTEDPRICE", 8m);
            position.SetField("DISCOUNT", 20m);
            position.SetField("QUANTITY", 1m);

            // Two recalculator types with the same name in different namespaces; the loop below
            // gives both the same input and checks both.
            DorvaLin.Core.Storage.Common.Opportunity.IOpportunityPositionRecalculator recalculator = new DorvaLin.Core.Storage.Common.Opportunity.OpportunityPositionRecalculator(caches, definitions);
            DorvaLin.Core.Storage.Common.Calculators.IOpportunityPositionRecalculator calculator = new DorvaLin.Core.Storage.Common.Calculators.OpportunityPositionRecalculator(caches, definitions);
            // Both run with quantity 5 and 0 as the last argument. The expected total is 5 × 8 =
            // 40, so the adjusted price drives the total, while price, adjusted price and discount
            // stay unchanged.
            foreach (var result in new[] { recalculator.RecalculateQuantityWithSalesObjects(position, 5m, 0m), calculator.RecalculateQuantityWithSalesObjects(position, 5m, 0m) })
                Assert.Equal(new decimal?[] { 10m, 8m, 20m, 40m }, new[] { "PRODUCTPRICE", "ADJUSTEDPRICE", "DISCOUNT", "TOTALPRICE" }.Select(field => result.GetField<decimal?>(field)));
        }

        [Fact]
        public void SyncIdentityAsksOnlyForFeaturesTheServerOffers()
        {
            var session = new FolderSession(new TempStorageProvider(_folder), new SettingStorageProvider(new MemoryValueStorage()).GetForSection("user1"));
            var settings = new Settings(new SettingStorageProvider(new MemoryValueStorage()), session);
            // No feature name is in AvailableFeatures yet, so every feature the factory reads is
            // unavailable.
            var features = DispatchProxy.Create<IServerFeatureSet, RecordingProxy>();
            // The app info proxy reports version 9.1, which becomes the sync id's app version.
            var appInfo = DispatchProxy.Create<DorvaLin.Core.Base.Interface.IAppInfoProvider, RecordingProxy>();
            // The factory reads the server features and the settings at each Create, so the
            // changes made between the calls below take effect.
            var factory = new DorvaLin.Core.Storage.OpenSync.SyncIdFactory(appInfo, features, settings);

            // A server without any sync feature gets no feature list at all.
            var plain = factory.Create("s1", "d1", false);
            // The id and device id are passed through as given.
            Assert.Equal("s1", plain.Id);
            Assert.Equal("d1", plain.DeviceId);
            // The app version comes from the app info proxy.
            Assert.Equal("9.1", plain.AppVersionId);
            // The feature list is null, not empty, while the server offers no sync feature.
            Assert.Null(plain.Features);
            Assert.Null(plain.DossierObjectTypes);

            ((RecordingProxy)(object)features).AvailableFeatures.UnionWith(new[] { "SyncFeatureLinks", "SyncFeatureDossier" });
            // The dossier types only count while dossier sync is switched on in the settings.
            settings.DossierOfflineSyncEnabled.Value = true;
            // ADDRESS is set as the single dossier object type.
            settings.DossierOfflineSyncTypes.Value = new List<ObjectTypeName> { "ADDRESS" };
            // Same id and device id, now with both features offered and dossier sync set up.
            var delta = factory.Create("s1", "d1", false);
            // Sorting by name fixes the order, so Dossier comes before Links.
            Assert.Equal(new[] { SyncFeature.Dossier, SyncFeature.Links }, delta.Features.OrderBy(feature => feature.ToString()));
            Assert.Equal("30", delta.DossierLastUpdate);
            // The dossier types come from the settings.
            Assert.Equal(new ObjectTypeName[] { "ADDRESS" }, delta.DossierObjectTypes);

            // The initial sync never asks for dossier data.
            var initial = factory.Create("s1", "d1", true);
            // With the initial flag set, only Links is asked for, although Dossier is offered.
            Assert.Equal(new[] { SyncFeature.Links }, initial.Features);
            // With the initial flag set, no dossier types are sent.
            Assert.Null(initial.DossierObjectTypes);
        }

        [Fact]
        public async Task QueuingASyncWithoutConfigReturnsWhenNothingElseIsQueued()
        {
            // Every dependency is a proxy answering defaults, so the manager has nothing to
            // synchronize.
            var manager = new SynchronizationManager(StandIn.Create<IApplicationStates>(), StandIn.Create<IOfflineManager>(),
                StandIn.Create<IDataObjectSynchronizationProcess>(), StandIn.Create<DorvaLin.Core.Storage.Files.Offline.IPendingFileSynchronizationProcess>(),
                StandIn.Create<IDateTimeInfoProvider>());

            // A null config only triggers the queue; with nothing queued the caller is released.
            var queued = manager.QueueSync(null);
            // The race against a 10-second delay keeps a hang from blocking the run: if the caller
            // were never released, the delay would win and the assert would fail.
            Assert.Same(queued, await Task.WhenAny(queued, Task.Delay(TimeSpan.FromSeconds(10))));
            // Awaiting the finished task raises any exception it carries.
            await queued;
        }

        [Fact]
        public void DossierSummaryDropsLiteralsWhenItsFieldsAreEmpty()
        {
            // Without a record every field is empty, so only a template of literals alone gives text.
            Assert.Equal("", DorvaLin.Core.Storage.Common.Dossier.DossierSummaryParser.Parse("'Room ';room").GenerateSummary(null));
            // A template made only of a literal keeps its text even without a record.
            Assert.Equal("Open", DorvaLin.Core.Storage.Common.Dossier.DossierSummaryParser.Parse("'Open'").GenerateSummary(null));
        }

        [Fact]
        public async Task CombinedBackendFallsBackToTheLocalStoreOnlyWithoutConnection()
        {
            var session = new FolderSession(new TempStorageProvider(_folder), new SettingStorageProvider(new MemoryValueStorage()).GetForSection("user1"));
            var settings = new Settings(new SettingStorageProvider(new MemoryValueStorage()), session);
            var online = StandIn.Create<LorleRix.Backend.IOnlineBackend>();
            var local = StandIn.Create<ILocalBackend>();
            var network = StandIn.Create<DorvaLin.Core.Base.Backend.INetworkStateProvider>();
            var availability = StandIn.Create<DorvaLin.Core.Base.Availability.IAvailabilitySet>();
            var openSync = StandIn.Create<DorvaLin.Core.Storage.OpenSync.IOpenSyncConfiguration>();
            var serverFeatures = StandIn.Create<IServerFeatureSet>();
            // The argument passed as null is not used by the calls this test makes.
            var backend = new CombinedBackend(online, network, local, null, StandIn.Create<ISynchronizationManager>(), availability,
                serverFeatures, StandIn.Create<DorvaLin.Core.Base.Feature.IFeatureSet>(), openSync, settings);
            // The same exception instance is thrown from both online answers below.
            var noConnection = new LorleRix.Backend.Exceptions.NoConnectionException(null);
            var localList = new DataObjectList();
            // The local store returns this exact list, so Same can prove where an answer came
            // from.
            StandIn.Of(local).Answers["GetDataObjectList"] = args => localList;
            StandIn.Of(online).Answers["GetDataObjectList"] = args => throw noConnection;

            // Offline mode off: a lost connection reaches the caller and the local store is not asked.
            await Assert.ThrowsAsync<LorleRix.Backend.Exceptions.NoConnectionException>(() => backend.GetDataObjectList("ADDRESS", null, "x", null, 1, 10, null, true, true));
            // The local store was not asked while offline mode was off.
            Assert.DoesNotContain("GetDataObjectList", StandIn.Of(local).Calls);

            // Offline mode on: the local store answers, without private foreign or uncommitted records.
            settings.OfflineEnabled.Value = true;
            // With offline mode on, a lost connection falls back to the local list.
            Assert.Same(localList, await backend.GetDataObjectList("ADDRESS", null, "x", null, 1, 10, null, true, true));
            // Skip(7).Take(2) picks the eighth and ninth arguments. The caller passed true for
            // both, and the local store received false for both.
            Assert.Equal(new object[] { false, false }, StandIn.Of(local).LastArguments["GetDataObjectList"].Skip(7).Take(2));

            // Any other server failure is never hidden by the offline copy.
            StandIn.Of(online).Answers["GetDataObjectList"] = args => throw new InvalidOperationException("server");
            // A failure other than a lost connection still reaches the caller with offline mode
            // on.
            await Assert.ThrowsAsync<InvalidOperationException>(() => backend.GetDataObjectList("ADDRESS", null, "x", null, 1, 10, null, true, true));

            // An offline-editable update goes online first and is stored locally only without connection.
            StandIn.Of(availability).Answers["get_OfflineEditAvailable"] = args => true;
            // The record type counts as editable offline.
            StandIn.Of(openSync).Answers["IsEditable"] = args => true;
            // The server reports that a sync returns the current max journal id.
            StandIn.Of(serverFeatures).Answers["get_SyncReturnsCurrentMaxJournalId"] = args => StandIn.Feature(true);
            // The record has no pending local create, so the update goes to the server first.
            StandIn.Of(local).Answers["IsDataObjectCreatePending"] = args => false;
            var dataObject = new DataObject("ADDRESS");
            // The server's tag carries a new id and ETag 1, and the online path must return it
            // unchanged.
            var serverTag = new DataObjectTag("ADDRESS", GUID.Generate(), "1");
            StandIn.Of(online).Answers["UpdateDataObject"] = args => serverTag;
            // The server's tag comes back to the caller.
            Assert.Same(serverTag, await backend.UpdateDataObject(dataObject, true));
            // After the online update succeeds, the result is also written into the local store.
            Assert.Contains("StoreUpdatedDataObject", StandIn.Of(local).Calls);
            // The local update path, which would queue a change, was not used.
            Assert.DoesNotContain("UpdateDataObject", StandIn.Of(local).Calls);

            var localTag = new DataObjectTag("ADDRESS", serverTag.GGUID, "local");
            // The connection is lost from here on.
            StandIn.Of(online).Answers["UpdateDataObject"] = args => throw noConnection;
            StandIn.Of(local).Answers["UpdateDataObject"] = args => localTag;
            // Without a connection, the local tag comes back.
            Assert.Same(localTag, await backend.UpdateDataObject(dataObject, true));
            // The local update gets the same object, and false as its second argument, although
            // the caller passed true.
            Assert.Equal(new object[] { dataObject, false }, StandIn.Of(local).LastArguments["UpdateDataObject"]);
        }

        /// <summary>
        /// Answers an interface's members from a table by member name (Task results wrapped, a
        /// thrown exception as a faulted task); unanswered members give the default value.
        /// </summary>
        public class StandIn : DispatchProxy
        {
            /// <summary>
            /// The names of all calls are kept in the order they were made, repeats included.
            /// </summary>
            public readonly List<string> Calls = new List<string>();
            /// <summary>
            /// Only the latest arguments per member name are kept; each call replaces the previous
            /// entry.
            /// </summary>
            public readonly Dictionary<string, object[]> LastArguments = new Dictionary<string, object[]>();
            /// <summary>
            /// Answers are keyed by member name alone, so overloads with the same name share one
            /// answer.
            /// </summary>
            public readonly Dictionary<string, Func<object[], object>> Answers = new Dictionary<string, Func<object[], object>>();

            /// <summary>
            /// Creates a proxy for interface T whose calls go to a new StandIn.
            /// </summary>
            public static T Create<T>() => DispatchProxy.Create<T, StandIn>();

            /// <summary>
            /// The proxy object is the StandIn itself, so a cast reaches its tables.
            /// </summary>
            public static StandIn Of(object proxy) => (StandIn)proxy;

            /// <summary>
            /// Builds a server feature whose IsAvailable gives the given flag; the other members
            /// answer with defaults.
            /// </summary>
            public static IServerFeature Feature(bool available)
            {
                var feature = Create<IServerFeature>();
                Of(feature).Answers["get_IsAvailable"] = args => available;
                return feature;
            }

            /// <summary>
            /// Records the call first, then builds the result from the answer table by the member's
            /// return type.
            /// </summary>
            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                Calls.Add(targetMethod.Name);
                LastArguments[targetMethod.Name] = args;
                Type returnType = targetMethod.ReturnType;
                // For a Task<T> return type this is T; otherwise it is null.
                Type resultType = returnType.IsGenericType && returnType.GetGenericTypeDefinition() == typeof(Task<>) ? returnType.GetGenericArguments()[0] : null;
                object result;
                try
                {
                    // A member with no answer gives null, which is turned into a default further
                    // down.
                    result = Answers.TryGetValue(targetMethod.Name, out var answer) ? answer(args) : null;
                }
                catch (Exception exception) when (returnType == typeof(Task) || resultType != null)
                {
                    // Only task-returning members reach this point, because of the catch filter;
                    // an exception from a synchronous member passes through to the caller.
                    // Task.FromException<T> is found by reflection because T is known only at run
                    // time.
                    return resultType == null
                        ? Task.FromException(exception)
                        : typeof(Task).GetMethods().Single(method => method.Name == "FromException" && method.IsGenericMethod).MakeGenericMethod(resultType).Invoke(null, new object[] { exception });
                }
                // A plain Task completes at once, and any answer is ignored.
                if (returnType == typeof(Task))
                    return Task.CompletedTask;
                // For Task<T>, a missing answer becomes default(T), so Task<bool> gives false and
                // Task<int> gives 0.
                if (resultType != null)
                    return typeof(Task).GetMethod("FromResult").MakeGenericMethod(resultType).Invoke(null, new[] { result ?? (resultType.IsValueType ? Activator.CreateInstance(resultType) : null) });
                // A synchronous value-type member gets its default; void and reference types get
                // null.
                return result ?? (returnType.IsValueType && returnType != typeof(void) ? Activator.CreateInstance(returnType) : null);
            }
        }

        /// <summary>
        /// Answers the few members the offline manager calls on the local backend and the server
        /// features; every call is recorded.
        /// </summary>
        public class RecordingProxy : DispatchProxy
        {
            /// <summary>
            /// Every member name called on this proxy, in order.
            /// </summary>
            public readonly List<string> Calls = new List<string>();
            /// <summary>
            /// While set, ClearOfflineData returns a task faulted with this exception.
            /// </summary>
            public Exception Failure;
            /// <summary>
            /// For the server feature set, this is handed to the OpenSync offline feature; for a
            /// feature proxy, it is what IsAvailable returns.
            /// </summary>
            public bool OpenSyncOfflineAvailable;
            /// <summary>
            /// Names of the server features that answer as available, such as SyncFeatureLinks.
            /// </summary>
            public readonly HashSet<string> AvailableFeatures = new HashSet<string>();

            /// <summary>
            /// Answers by member name; any member not handled here throws.
            /// </summary>
            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                Calls.Add(targetMethod.Name);
                switch (targetMethod.Name)
                {
                    case "ClearOfflineData":
                        // A set failure becomes a faulted task, which is how the caller sees a
                        // clear that failed.
                        return Failure != null ? Task.FromException(Failure) : Task.CompletedTask;
                    case "get_OpenSyncOffline":
                        // A new feature proxy takes the flag of the proxy that made it.
                        var feature = DispatchProxy.Create<IServerFeature, RecordingProxy>();
                        ((RecordingProxy)(object)feature).OpenSyncOfflineAvailable = OpenSyncOfflineAvailable;
                        return feature;
                    case "get_IsAvailable":
                        // On a feature proxy, this gives the flag its parent set.
                        return OpenSyncOfflineAvailable;
                    case "get_Version":
                        // Gives 9.1 as the version.
                        return "9.1";
                    default:
                        // Any other property returning a server feature is looked up in
                        // AvailableFeatures by its name.
                        if (targetMethod.ReturnType == typeof(IServerFeature))
                        {
                            var named = DispatchProxy.Create<IServerFeature, RecordingProxy>();
                            ((RecordingProxy)(object)named).OpenSyncOfflineAvailable = AvailableFeatures.Contains(targetMethod.Name.Substring(4));
                            return named;
                        }
                        // Any other call throws, so a member the test does not expect shows up as
                        // a failure.
                        throw new NotSupportedException(targetMethod.Name);
                }
            }
        }

        /// <summary>
        /// Keeps all values in one dictionary, whatever their type; a read succeeds only when the
        /// stored value has the type asked for.
        /// </summary>
        private class MemoryValueStorage : IValueStorage
        {
            private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

            /// <summary>
            /// Returns a copy of the keys, so callers can delete while iterating over it.
            /// </summary>
            public IReadOnlyCollection<string> Keys => _values.Keys.ToList();
            public void StoreString(string key, string value) => _values[key] = value;
            public void StoreInt(string key, int value) => _values[key] = value;
            public void StoreLong(string key, long value) => _values[key] = value;
            public void StoreBool(string key, bool value) => _values[key] = value;
            public bool TryGetString(string key, out string value) => TryGet(key, out value);
            public bool TryGetInt(string key, out int value) => TryGet(key, out value);
            public bool TryGetLong(string key, out long value) => TryGet(key, out value);
            public bool TryGetBool(string key, out bool value) => TryGet(key, out value);
            public void Delete(string key) => _values.Remove(key);

            public void Delete(IEnumerable<string> keys)
            {
                // Iterates over a copy, so passing Keys itself does not change the collection
                // during the loop.
                foreach (string key in keys.ToList())
                    _values.Remove(key);
            }

            private bool TryGet<T>(string key, out T value)
            {
                // A value stored as int is not found by TryGetLong, because a boxed int is not a
                // long; TryGet then returns false and sets the value to 0.
                bool found = _values.TryGetValue(key, out object stored) && stored is T;
                value = found ? (T) stored : default(T);
                return found;
            }
        }

        /// <summary>
        /// A session whose data and cache folders are subfolders named session under the provider's
        /// folders; the other members give null or false.
        /// </summary>
        private sealed class FolderSession : ISession
        {
            /// <summary>
            /// The setting storage is optional and stays null when a test does not pass one.
            /// </summary>
            public FolderSession(IStorageProvider storageProvider, ISettingStorage settingStorage = null)
            {
                SettingStorage = settingStorage;
                DataFolder = storageProvider.DataFolder.GetSubFolder("session");
                CacheFolder = storageProvider.CacheFolder.GetSubFolder("session");
            }

            public bool Temporary => false;
            public event EventHandler Finished;
            /// <summary>
            /// Settable so a test can switch the session token on the same repository.
            /// </summary>
            public ISessionToken Token { get; set; }
            public ISessionOwner Owner => null;
            public IServerSettings Settings => null;
            public ISettingStorage SettingStorage { get; }
            public ICrossPlatformFolder DataFolder { get; }
            public ICrossPlatformFolder CacheFolder { get; }
            public ISessionServerPasswordVerifier ServerPasswordVerifier => null;
        }
    }
}
