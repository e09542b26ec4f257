/*
 * Wraps an open sqlite-net SQLiteConnection and passes table, index, query, insert, delete and raw
 * SQL calls straight through to it. It opens, commits and closes nothing itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using SQLite;

namespace DorvaLin.Core.Storage.Databases.SQLite
{
  /// <summary>
  /// Not thread-safe!
  /// </summary>
  internal class SQLiteDatabaseTransaction : IDatabaseTransaction
  {
    private readonly SQLiteConnection _connection;

    /// <summary>
    /// Internal contructor, use <see cref="ISQLiteManager.UseDatabase"></see> to create instances of this class.
    /// </summary>
    public SQLiteDatabaseTransaction(SQLiteConnection connection)
    {
      _connection = connection;
    }

    public bool TableExists<T>()
    {
      // GetTableInfo returns a row for each column of the named table, or none if the table is
      // missing. The table is looked up by the bare type name.
      return _connection.GetTableInfo(typeof (T).Name).Any();
    }

    public void CreateTable<T>()
    {
      _connection.CreateTable<T>();
    }

    public void CreateIndex(string indexName, string tableName, params string[] columnNames)
    {
      _connection.CreateIndex(indexName, tableName, columnNames);
    }

    public void DropTable<T>()
    {
      _connection.DropTable<T>();
    }

    public IReadOnlyList<T> Query<T>() where T : new()
    {
      return _connection.Table<T>().ToList();
    }

    /// <summary>
    /// sqlite-net translates the expression into a SQL WHERE clause, and ToList runs the query
    /// immediately.
    /// </summary>
    public IReadOnlyList<T> Query<T>(Expression<Func<T, bool>> condition) where T : new()
    {
      return _connection.Table<T>().Where(condition).ToList();
    }

    public T QueryFirstOrDefault<T>() where T : new()
    {
      return _connection.Table<T>().FirstOrDefault();
    }

    /// <summary>
    /// Unlike the Query overload, this takes a delegate rather than an expression, so rows are read
    /// and tested in memory until one matches.
    /// </summary>
    public T QueryFirstOrDefault<T>(Func<T, bool> condition) where T : new()
    {
      return _connection.Table<T>().FirstOrDefault(condition);
    }

    public int Insert<T>(T item)
    {
      return _connection.Insert(item);
    }

    public int InsertAll<T>(IEnumerable<T> items)
    {
      return _connection.InsertAll(items);
    }

    public int InsertOrReplace<T>(T item)
    {
      return _connection.InsertOrReplace(item);
    }

    /// <summary>
    /// Returns the number of rows deleted.
    /// </summary>
    public int Delete<T>(Expression<Func<T, bool>> condition) where T : new()
    {
      return _connection.Table<T>().Delete(condition);
    }

    public void Execute(string sql)
    {
      _connection.Execute(sql);
    }

    public T ExecuteScalar<T>(string sql)
    {
      return _connection.ExecuteScalar<T>(sql);
    }
  }
}
