/*
 * Base class for handlers whose database is chosen by a selector that a subclass supplies. The
 * selector runs against the repository on every access to get the current database.
 */
using System;
using System.Threading.Tasks;

using DorvaLin.Core.Storage.Databases;

namespace DorvaLin.Core.Storage.Common.DatabaseHandler
{
    public abstract class DatabaseHandlerBase : IDatabaseHandler
    {
        private readonly IDatabaseRepository _databaseRepository;

        /// <summary>
        /// This stays null until SelectDatabase runs, so a subclass must call it before any
        /// connection, reset or database request.
        /// </summary>
        private Func<IDatabaseRepository, Task<IDatabase>> _databaseFunc;

        protected DatabaseHandlerBase(IDatabaseRepository databaseRepository)
        {
            _databaseRepository = databaseRepository;
        }

        protected void SelectDatabase(Func<IDatabaseRepository, Task<IDatabase>> selector)
        {
            _databaseFunc = selector;
        }

        protected async Task<IDatabaseConnection> GetConnectionAsync()
        {
            return (await GetDatabaseAsync()).Connection;
        }

        public async Task ResetDatabase()
        {
            var database = await GetDatabaseAsync();

            await database.ResetAsync();
        }

        protected async Task<IDatabase> GetDatabaseAsync()
        {
            return await _databaseFunc(_databaseRepository);
        }
    }
}
