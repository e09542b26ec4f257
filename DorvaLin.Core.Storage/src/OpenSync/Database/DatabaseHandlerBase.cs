/*
 * Gives derived handlers a SQLite connection to the sync database that is opened lazily. The
 * constructor reads the database path from the storage repository. When the lazy wrapper's value
 * is first requested, it runs the maintainer on that path and then creates the connection. Derived
 * classes reach it only through GetConnectionAsync.
 */
using System;
using System.Threading.Tasks;
using VelreRa.Util;
using DorvaLin.Core.Storage.Common.SQLite;
using DorvaLin.Core.Storage.LocalFileStorage;

namespace DorvaLin.Core.Storage.OpenSync.Database
{
    public abstract class DatabaseHandlerBase
    {
        private readonly AsyncLazy<ISQLiteConnectionWrapper> _lazyConnection;
        protected readonly string DatabasePath;

        protected DatabaseHandlerBase(IOpenSyncDatabaseMaintainer databaseMaintainer, IStorageItemRepository storageItemRepository, ISQLiteConnectionFactory sqLiteConnectionFactory)
        {
            DatabasePath = storageItemRepository.OpenSyncDatabaseFile.Path;
            _lazyConnection = new AsyncLazy<ISQLiteConnectionWrapper>(() => EstablishDatabaseConnection(databaseMaintainer, sqLiteConnectionFactory));
        }
        
        private async Task<ISQLiteConnectionWrapper> EstablishDatabaseConnection(IOpenSyncDatabaseMaintainer databaseMaintainer, ISQLiteConnectionFactory sqLiteConnectionFactory)
        {
            // Maintenance is awaited before the factory is called, so the connection is opened
            // only after the maintainer has finished with the file.
            await databaseMaintainer.Maintain(DatabasePath);
            return sqLiteConnectionFactory.Create(DatabasePath);
        }

        protected async Task<ISQLiteConnectionWrapper> GetConnectionAsync() => await _lazyConnection.Value;
    }
}
