/*
 * Keeps at most one open SQLite database of each kind, metadata and sync, and opens each one only
 * when it is first requested. On opening, it runs that kind's maintainer on the database, then
 * caches it until the session token changes or CloseDatabasesAsync is called. Both public getters
 * lead into GetDatabaseAsync. That method and CloseDatabasesAsync share the cache and take turns
 * on one semaphore, so opening, closing and token checks never overlap. If opening fails, the
 * error is logged and rethrown wrapped, nothing is cached, and the next request tries again.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Logging;
using VelreRa.Storage;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.Storage.Common.Migration;
using DorvaLin.Core.Storage.Files;
using DorvaLin.Core.Storage.Metadata.Storage.Database.Migration;
using DorvaLin.Core.Storage.OpenSync.Database;

namespace DorvaLin.Core.Storage.Databases.SQLite
{
    class SQLiteDatabaseRepository : IDatabaseRepository
    {
        private static readonly ILogger Logger = LogManager.Get<SQLiteDatabaseRepository>();

        /// <summary>
        /// Cache of opened databases. Entries are added only after maintenance succeeds and are
        /// removed in bulk on a session change or close.
        /// </summary>
        private readonly Dictionary<SQLiteDatabaseType, SQLiteDatabase> _databases = new Dictionary<SQLiteDatabaseType, SQLiteDatabase>();
        private readonly Dictionary<SQLiteDatabaseType, IDatabaseMaintainer> _databaseMaintainers = new Dictionary<SQLiteDatabaseType, IDatabaseMaintainer>();
        /// <summary>
        /// These getters read the repository's file properties each time a database is opened, not
        /// once in the constructor, so a reopen after a session change picks up the current file.
        /// </summary>
        private readonly Dictionary<SQLiteDatabaseType, Func<ICrossPlatformFile>> _databaseFileGetters = new Dictionary<SQLiteDatabaseType, Func<ICrossPlatformFile>>();

        private readonly ISession _session;
        private readonly IDatabaseConnectionFactory _databaseConnectionFactory;

        /// <summary>
        /// Starts null, so the first request that sees a non-null token goes through the
        /// close-and-clear step, which then has nothing to close.
        /// </summary>
        private ISessionToken _currentSessionToken;

        /// <summary>
        /// An initial count of 1 makes this a mutual-exclusion lock that, unlike a lock statement,
        /// can be held across awaits.
        /// </summary>
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1);

        public SQLiteDatabaseRepository(ISession session, IStorageItemRepository storageItemRepository, IDatabaseConnectionFactory databaseConnectionFactory,
            IMetadataDatabaseMaintainer metadataDatabaseMaintainer, IOpenSyncDatabaseMaintainer openSyncDatabaseMaintainer)
        {
            _session = session;
            _databaseConnectionFactory = databaseConnectionFactory;

            _databaseMaintainers[SQLiteDatabaseType.Metadata] = metadataDatabaseMaintainer;
            _databaseFileGetters[SQLiteDatabaseType.Metadata] = () => storageItemRepository.MetadataDatabaseFile;

            _databaseMaintainers[SQLiteDatabaseType.OpenSync] = openSyncDatabaseMaintainer;
            _databaseFileGetters[SQLiteDatabaseType.OpenSync] = () => storageItemRepository.OpenSyncDatabaseFile;
        }

        public async Task<IDatabase> GetMetadataDatabaseAsync()
        {
            return await GetDatabaseAsync(SQLiteDatabaseType.Metadata).ConfigureAwait(false);
        }

        public async Task<IDatabase> GetOpenSyncDatabaseAsync()
        {
            return await GetDatabaseAsync(SQLiteDatabaseType.OpenSync).ConfigureAwait(false);
        }

        private async Task<IDatabase> GetDatabaseAsync(SQLiteDatabaseType databaseType)
        {
            // The wait happens before the try, so Release in the finally runs only after the
            // semaphore was actually acquired.
            await _semaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                // The token is compared by reference. On a change, every cached database is
                // closed so each reopens when requested, and the new token is recorded.
                if (_currentSessionToken != _session.Token)
                {
                    foreach (var db in _databases.Values)
                        await db.CloseAsync().ConfigureAwait(false);
                    _databases.Clear();

                    _currentSessionToken = _session.Token;
                }

                if (!_databases.TryGetValue(databaseType, out var openDatabase))
                {
                    // The constructor registers a getter for both enum values, so this throw is
                    // reached only for a value that has no registration.
                    if (!_databaseFileGetters.TryGetValue(databaseType, out var databaseFileGetter))
                        throw new SQLiteDatabaseException($"Failed to get database file for {databaseType}");

                    try
                    {
                        var databaseFile = databaseFileGetter();

                        // A missing maintainer is passed as null, and SQLiteDatabase.MaintainAsync
                        // then skips maintenance.
                        openDatabase = await CreateDatabaseAsync(databaseFile,
                            _databaseMaintainers.TryGetValue(databaseType, out var databaseMaintainer)
                                ? databaseMaintainer
                                : null).ConfigureAwait(false);
                        // Stored only after CreateDatabaseAsync completes, so a database whose
                        // maintenance threw is never cached.
                        _databases[databaseType] = openDatabase;
                    }
                    catch (Exception e)
                    {
                        Logger.Error($"Failed opening database {databaseType}.", e);
                        // The original exception is kept as the inner exception. The throw for a
                        // missing getter sits outside this try and is not wrapped twice.
                        throw new SQLiteDatabaseException($"Failed opening database {databaseType}.", e);
                    }
                }

                return openDatabase;
            }
            finally
            {
                _semaphore.Release();
            }
        }

        private async Task<SQLiteDatabase> CreateDatabaseAsync(ICrossPlatformFile databaseFile, IDatabaseMaintainer maintainer)
        {
            // The folder is created before the connection is made, so the factory always gets a
            // path whose folder exists.
            await databaseFile.Folder.EnsureExistsAsync().ConfigureAwait(false);

            var connection = _databaseConnectionFactory.Create(databaseFile.Path);
            var db = new SQLiteDatabase(connection, maintainer, databaseFile.Path);

            // Maintenance finishes before the database is returned, so callers never see a
            // database that has not been maintained.
            await db.MaintainAsync().ConfigureAwait(false);

            return db;
        }

        public async Task CloseDatabasesAsync()
        {
            await _semaphore.WaitAsync().ConfigureAwait(false);

            try
            {
                if (_databases.Count > 0)
                {
                    foreach (var db in _databases)
                        await db.Value.CloseAsync().ConfigureAwait(false);

                    _databases.Clear();
                }
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Pairs a connection with its file path and optional maintainer.
        /// </summary>
        private class SQLiteDatabase : IDatabase
        {
            private readonly IDatabaseMaintainer _databaseMaintainer;

            public string Path { get; }
            /// <summary>
            /// The setter is private so CloseAsync can clear it. Once it is null, MaintainAsync,
            /// ResetAsync and CloseAsync do nothing.
            /// </summary>
            public IDatabaseConnection Connection { get; private set; }

            public SQLiteDatabase(IDatabaseConnection connection, IDatabaseMaintainer databaseMaintainer, string path)
            {
                Connection = connection;
                _databaseMaintainer = databaseMaintainer;
                Path = path;
            }

            public async Task MaintainAsync()
            {
                if (Connection != null && _databaseMaintainer != null)
                    await _databaseMaintainer.MaintainAsync(Connection).ConfigureAwait(false);
            }

            public async Task ResetAsync()
            {
                if (Connection != null)
                    await _databaseMaintainer.ResetAsync(Connection).ConfigureAwait(false);
            }

            internal async Task CloseAsync()
            {
                if (Connection != null)
                {
                    try
                    {
                        await Connection.CloseAsync().ConfigureAwait(false);
                    }
                    catch (Exception e)
                    {
                        // A failed close is only logged as a warning, so one bad connection does
                        // not stop the other cached databases from closing.
                        Logger.Warn($"Failed closing database {Path}", e);
                    }
                    finally
                    {
                        // Set in the finally, so the connection is dropped even when closing
                        // throws, and a second CloseAsync does nothing.
                        Connection = null;
                    }
                }
            }
        }

        /// <summary>
        /// Key type shared by the database cache, maintainer and file getter dictionaries.
        /// </summary>
        private enum SQLiteDatabaseType
        {
            Metadata,
            OpenSync
        }
    }
}
