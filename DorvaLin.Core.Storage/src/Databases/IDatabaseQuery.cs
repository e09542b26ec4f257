/*
 * Declares a fluent query builder. Where, OrderBy, Skip and Take each return the builder, so calls
 * can be chained.
 */
using System;
using System.Linq.Expressions;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Databases
{
    public interface IDatabaseQuery<T>
    {
        IDatabaseQuery<T> Where(Expression<Func<T, bool>> condition);

        /// <summary>
        /// direction defaults to SortOrderDirection.Ascending.
        /// </summary>
        IDatabaseQuery<T> OrderBy(Expression<Func<T, object>> func, SortOrderDirection direction = SortOrderDirection.Ascending);
        IDatabaseQuery<T> Skip(int count);
        IDatabaseQuery<T> Take(int count);
    }
}
