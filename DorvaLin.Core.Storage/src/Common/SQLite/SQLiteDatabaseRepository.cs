/*
 * Opens two SQLite databases, the metadata database and the offline sync database, only when they
 * are first requested, and keeps each creation task in an AsyncLazy. Both databases go through
 * CreateDatabaseAsync, which makes sure the folder exists, gets a connection from the factory,
 * wraps it and runs the maintainer. If opening fails, the error is logged, the lazy is replaced
 * with a new one built on the same factory method, and the exception is rethrown.
 * CloseDatabasesAsync closes only the databases whose creation task was started, and then replaces
 * their lazies so that a later request opens the file again.
 */
using System;
using System.Threading.Tasks;
using VelreRa.Logging;
using VelreRa.Storage;
using VelreRa.Util;
using DorvaLin.Core.Storage.Common.Migration;
using DorvaLin.Core.Storage.LocalFileStorage;
using DorvaLin.Core.Storage.Metadata.Migration;
using DorvaLin.Core.Storage.OpenSync.Database;

namespace DorvaLin.Core.Storage.Common.SQLite
{
    public class SQLiteDatabaseRepository : ISQLiteDatabaseRepository
    {
        private static readonly ILogger Logger = LogManager.Get<SQLiteDatabaseRepository>();

        private readonly IStorageItemRepository _storageItemRepository;
        private readonly ISQLiteConnectionFactory _sqLiteConnectionFactory;
        private readonly IMetadataDatabaseMaintainer _metadataDatabaseMaintainer;
        private readonly IOpenSyncDatabaseMaintainer _openSyncDatabaseMaintainer;

        /// <summary>
        /// These fields are not readonly because ResetMetadataDatabase and ResetOpenSyncDatabase
        /// replace them after a failed open and after a close.
        /// </summary>
        private AsyncLazy<ISQLiteDatabase> _metadataDatabaseLazy;
        private AsyncLazy<ISQLiteDatabase> _openSyncDatabaseLazy;

        public SQLiteDatabaseRepository(IStorageItemRepository storageItemRepository,
                                        ISQLiteConnectionFactory sqLiteConnectionFactory,
                                        IMetadataDatabaseMaintainer metadataDatabaseMaintainer,
                                        IOpenSyncDatabaseMaintainer openSyncDatabaseMaintainer)
        {
            _storageItemRepository = storageItemRepository;
            _sqLiteConnectionFactory = sqLiteConnectionFactory;
            _metadataDatabaseMaintainer = metadataDatabaseMaintainer;
            _openSyncDatabaseMaintainer = openSyncDatabaseMaintainer;

            // These calls only build the two lazies. No file or connection is opened until
            // GetMetadataDatabaseAsync or GetOpenSyncDatabaseAsync is called.
            ResetMetadataDatabase();
            ResetOpenSyncDatabase();
        }

        private async Task<ISQLiteDatabase> CreateMetadataDatabaseAsync()
        {
            try
            {
                var databaseFile = _storageItemRepository.MetadataDatabaseFile;
                return await CreateDatabaseAsync(databaseFile, _metadataDatabaseMaintainer);
            }
            catch (Exception exception)
            {
                Logger.Error("Failed opening metadata database.", exception);
                // A new lazy is swapped in before rethrowing, so the next GetMetadataDatabaseAsync
                // call starts a fresh open instead of getting this failed attempt.
                ResetMetadataDatabase();
                throw;
            }
        }

        private async Task<ISQLiteDatabase> CreateOpenSyncDatabaseAsync()
        {
            try
            {
                var databaseFile = _storageItemRepository.OpenSyncDatabaseFile;
                return await CreateDatabaseAsync(databaseFile, _openSyncDatabaseMaintainer);
            }
            catch (Exception exception)
            {
                Logger.Error("Failed opening offline database.", exception);
                // Same recovery as for the metadata database: the next GetOpenSyncDatabaseAsync
                // call makes a new attempt.
                ResetOpenSyncDatabase();
                throw;
            }
        }

        private async Task<ISQLiteDatabase> CreateDatabaseAsync(ICrossPlatformFile databaseFile, IDatabaseMaintainer maintainer)
        {
            // The parent folder is created first so that the connection can create the database
            // file at databaseFile.Path.
            await databaseFile.Folder.EnsureExistsAsync();
            var connection = _sqLiteConnectionFactory.Create(databaseFile.Path);
            var database = new SQLiteDatabase(connection, maintainer, databaseFile.Path);
            // Maintenance finishes before the database is returned, so callers only ever receive a
            // maintained database. An exception thrown here reaches the catch in the calling
            // Create method, which resets the lazy.
            await database.MaintainAsync();

            return database;
        }

        public Task<ISQLiteDatabase> GetMetadataDatabaseAsync()
        {
            // Any failure from opening or maintaining the database surfaces when the caller awaits
            // this task.
            return _metadataDatabaseLazy.Value;
        }

        public Task<ISQLiteDatabase> GetOpenSyncDatabaseAsync()
        {
            return _openSyncDatabaseLazy.Value;
        }

        private void ResetMetadataDatabase()
        {
            _metadataDatabaseLazy = new AsyncLazy<ISQLiteDatabase>(CreateMetadataDatabaseAsync);
        }

        private void ResetOpenSyncDatabase()
        {
            _openSyncDatabaseLazy = new AsyncLazy<ISQLiteDatabase>(CreateOpenSyncDatabaseAsync);
        }

        public async Task CloseDatabasesAsync()
        {
            // TryGetCreatedTask skips a database that was never requested, so closing does not
            // open it just to close it.
            if (_metadataDatabaseLazy.TryGetCreatedTask(out var metadataDatabaseTask))
            {
                var metadataDatabase = await metadataDatabaseTask;

                try
                {
                    await metadataDatabase.Connection.CloseAsync();
                }
                catch (Exception exception) when (exception.IsDatabaseException())
                {
                    Logger.Error("Error while closing metadata database.", exception);
                }

                // After the reset, the next request opens a new connection instead of being handed
                // the closed one.
                ResetMetadataDatabase();
            }

            if (_openSyncDatabaseLazy.TryGetCreatedTask(out var openSyncDatabaseTask))
            {
                var openSyncDatabase = await openSyncDatabaseTask;

                try
                {
                    await openSyncDatabase.Connection.CloseAsync();
                }
                catch (Exception exception) when (exception.IsDatabaseException())
                {
                    Logger.Error("Error while closing sync database.", exception);
                }

                // Same as for the metadata database: the next GetOpenSyncDatabaseAsync call
                // reopens the file.
                ResetOpenSyncDatabase();
            }
        }

        /// <summary>
        /// Pairs a connection with its maintainer and file path. MaintainAsync is not part of
        /// ISQLiteDatabase, so only this repository runs it, while ResetAsync is available to every
        /// caller.
        /// </summary>
        private class SQLiteDatabase : ISQLiteDatabase
        {
            private readonly IDatabaseMaintainer _databaseMaintainer;

            public string Path { get; }

            public ISQLiteConnectionWrapper Connection { get; }

            public SQLiteDatabase(ISQLiteConnectionWrapper connection, IDatabaseMaintainer databaseMaintainer, string path)
            {
                Connection = connection;
                _databaseMaintainer = databaseMaintainer;
                Path = path;
            }

            public Task MaintainAsync()
            {
                return _databaseMaintainer.MaintainAsync(Connection);
            }

            public Task ResetAsync()
            {
                return _databaseMaintainer.ResetAsync(Connection);
            }
        }
    }
}
