/*
 * Interfaces that keep sqlite-net behind the storage layer. A factory opens a connection wrapper
 * for a path, and the wrapper offers table queries, inserts, deletes and transactions.
 * ISQLiteDatabase pairs a connection with its path and a reset, and the repository hands out the
 * metadata and offline sync databases. ITableQuery<T> mirrors the library's composable query.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using SQLite;
using DorvaLin.Core.Storage.OpenSync.Database.Model;

namespace DorvaLin.Core.Storage.Common.SQLite
{
    public interface ISQLiteConnectionFactory
    {
        ISQLiteConnectionWrapper Create(string databasePath);
    }

    public interface ISQLiteConnectionWrapper
    {
        /// <summary>
        /// The action receives the library's own SQLiteConnection, so code inside a transaction
        /// works directly against sqlite-net.
        /// </summary>
        Task RunInTransactionAsync(Action<SQLiteConnection> action);

        ITableQuery<T> Table<T>() where T : new();

        Task<int> DropTableAsync<T>() where T : new();
        Task<int> InsertAsync(object item);
        Task<int> InsertOrReplaceAsync(object item);
        Task InsertOrReplaceAllAsync<T>(IEnumerable<T> items) where T : new();

        Task DeleteAsync<T>(Expression<Func<T, bool>> filter) where T : new();
        Task DeleteAllAsync<T>() where T : new();
        /// <summary>
        /// This overload deletes the given items and requires them to implement IDeletable, unlike
        /// the filter overload and the overload without arguments.
        /// </summary>
        Task DeleteAllAsync<T>(IEnumerable<T> itemsToDelete) where T : IDeletable, new();

        Task<IEnumerable<TResult>> GetDistinctValues<T, TResult>(string columnName) where T : new();

        /// <summary>
        /// Limited to types derived from OpenSyncSearchDataObject.
        /// </summary>
        Task<IEnumerable<T>> Matches<T>(string searchTerm) where T : OpenSyncSearchDataObject, new();

        Task CloseAsync();
    }

    public interface ISQLiteDatabase
    {
        string Path { get; }

        ISQLiteConnectionWrapper Connection { get; }

        Task ResetAsync();
    }

    public interface ISQLiteDatabaseRepository
    {
        Task<ISQLiteDatabase> GetMetadataDatabaseAsync();

        Task<ISQLiteDatabase> GetOpenSyncDatabaseAsync();

        Task CloseDatabasesAsync();
    }

    public interface ITableQuery<T>
    {
        ITableQuery<T> Where(Expression<Func<T, bool>> func);
        Task<List<T>> ToListAsync();
        Task<int> CountAsync();
        ITableQuery<T> OrderBy(Expression<Func<T, object>> func);
        ITableQuery<T> OrderByDescending(Expression<Func<T, object>> func);
        ITableQuery<T> Skip(int count);
        ITableQuery<T> Take(int limitValue);
        Task<T> FirstOrDefaultAsync();
    }
}
