/*
 * Declares a generic asynchronous data-access surface over entity types: counting, querying,
 * distinct values, full-text search, inserts, replaces, deletes and transactions. Most reads come
 * in two forms: an expression filter, or an Action that configures an IDatabaseQuery<TEntity>.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Databases
{
    public interface IDatabaseConnection
    {
        Task<int> CountAsync<TEntity>(Expression<Func<TEntity, bool>> filter)
            where TEntity : new();

        /// <summary>
        /// The Action form lets callers chain Where, OrderBy, Skip and Take. The query argument is
        /// optional.
        /// </summary>
        Task<int> CountAsync<TEntity>(Action<IDatabaseQuery<TEntity>> query = null)
            where TEntity : new();

        Task<TEntity> QueryFirstOrDefaultAsync<TEntity>(Expression<Func<TEntity, bool>> filter)
             where TEntity : new();

        Task<TEntity> QueryFirstOrDefaultAsync<TEntity>(Action<IDatabaseQuery<TEntity>> query = null)
            where TEntity : new();


        Task<IReadOnlyList<TEntity>> QueryAsync<TEntity>(Expression<Func<TEntity, bool>> filter)
            where TEntity : new();

        Task<IReadOnlyList<TEntity>> QueryAsync<TEntity>(Action<IDatabaseQuery<TEntity>> query = null)
            where TEntity : new();

        Task<IReadOnlyList<TResult>> QueryDistinctValuesAsync<TEntity, TResult>(Expression<Func<TEntity, TResult>> propertyExpression)
            where TEntity : new();

        Task<IReadOnlyList<TEntity>> FullTextSearchAsync<TEntity>(string searchTerm)
            where TEntity : new();

        /// <summary>
        /// The insert members carry no new() constraint, unlike the reads and DeleteAsync.
        /// </summary>
        Task<bool> InsertAsync<TEntity>(TEntity item);

        Task<bool> InsertOrReplaceAsync<TEntity>(TEntity item);

        /// <summary>
        /// Returns an int, unlike the bool results of the single-item inserts.
        /// </summary>
        Task<int> InsertOrReplaceAllAsync<TEntity>(IEnumerable<TEntity> items);

        Task<int> DeleteAsync<TEntity>(Expression<Func<TEntity, bool>> filter)
            where TEntity : new();

        /// <summary>
        /// Declared internal, so only code in this assembly can call it. The action receives a
        /// synchronous IDatabaseTransaction.
        /// </summary>
        internal Task RunInTransactionAsync(Action<IDatabaseTransaction> action);

        Task CloseAsync();
    }
}
