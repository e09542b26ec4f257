/*
 * Base for handlers that work on the open sync database: its constructor points
 * DatabaseHandlerBase at the repository's open sync database.
 */
using DorvaLin.Core.Storage.Common.DatabaseHandler;
using DorvaLin.Core.Storage.Databases;

namespace DorvaLin.Core.Storage.OpenSync.Database
{
    /// <inheritdoc />
    public abstract class OpenSyncDatabaseHandlerBase : DatabaseHandlerBase
    {
        /// <inheritdoc />
        protected OpenSyncDatabaseHandlerBase(IDatabaseRepository databaseRepository) : base(databaseRepository)
        {
            SelectDatabase(repository => repository.GetOpenSyncDatabaseAsync());
        }
    }
}
