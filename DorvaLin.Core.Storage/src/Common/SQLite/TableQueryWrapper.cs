/*
 * Adapts the sqlite-net AsyncTableQuery<T> to ITableQuery<T>, so callers can build queries without
 * referring to the library type. Where, OrderBy, OrderByDescending, Skip and Take each wrap the
 * query returned by the underlying call in a new wrapper. The _query field is readonly, so an
 * existing wrapper keeps its own query. ToListAsync, CountAsync and FirstOrDefaultAsync run the
 * query that has been built up.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using SQLite;

namespace DorvaLin.Core.Storage.Common.SQLite
{
    public sealed class TableQueryWrapper<T> : ITableQuery<T> where T : new()
    {
        private readonly AsyncTableQuery<T> _query;

        public TableQueryWrapper(AsyncTableQuery<T> query)
        {
            _query = query;
        }

        public ITableQuery<T> Where(Expression<Func<T, bool>> func)
        {
            return new TableQueryWrapper<T>(_query.Where(func));
        }

        public async Task<List<T>> ToListAsync()
        {
            return await _query.ToListAsync();
        }

        public async Task<int> CountAsync()
        {
            return await _query.CountAsync();
        }

        public ITableQuery<T> OrderBy(Expression<Func<T, object>> func)
        {
            return new TableQueryWrapper<T>(_query.OrderBy(func));
        }

        public ITableQuery<T> OrderByDescending(Expression<Func<T, object>> func)
        {
            return new TableQueryWrapper<T>(_query.OrderByDescending(func));
        }

        public ITableQuery<T> Skip(int count)
        {
            return new TableQueryWrapper<T>(_query.Skip(count));
        }

        public ITableQuery<T> Take(int limitValue)
        {
            return new TableQueryWrapper<T>(_query.Take(limitValue));
        }

        /// <summary>
        /// The library task is returned directly instead of being awaited, unlike ToListAsync and
        /// CountAsync.
        /// </summary>
        public Task<T> FirstOrDefaultAsync()
        {
            return _query.FirstOrDefaultAsync();
        }
    }
}
