/*
 * Declares the synchronous operations available inside a transaction: table and index schema
 * changes, typed queries, inserts, deletes and raw SQL.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace DorvaLin.Core.Storage.Databases
{
    /// <summary>
    /// Represents an open transaction on a database. Effectively synchronous, implementing async twice is just additional overhead
    /// </summary>
    public interface IDatabaseTransaction
    {
        bool TableExists<T>();
        void CreateTable<T>();
        void CreateIndex(string indexName, string tableName, params string[] columnNames);
        void DropTable<T>();

        IReadOnlyList<T> Query<T>() where T : new();
        IReadOnlyList<T> Query<T>(Expression<Func<T, bool>> condition) where T : new();
        T QueryFirstOrDefault<T>() where T : new();
        /// <summary>
        /// Takes a plain Func rather than the Expression used by the Query&lt;T&gt; overload.
        /// </summary>
        T QueryFirstOrDefault<T>(Func<T, bool> condition) where T : new();

        /// <summary>
        /// The write members return int, unlike the bool results of IDatabaseConnection's
        /// single-item inserts.
        /// </summary>
        int Insert<T>(T item);
        int InsertAll<T>(IEnumerable<T> items);
        int InsertOrReplace<T>(T item);

        int Delete<T>(Expression<Func<T, bool>> condition) where T : new();

        /// <summary>
        /// Execute returns nothing, while ExecuteScalar&lt;T&gt; returns a single value typed by
        /// the caller.
        /// </summary>
        void Execute(string sql);
        T ExecuteScalar<T>(string sql);
    }
}
