/*
 * Wraps a database path in a new SQLiteConnectionWrapper, so each Create call opens a separate
 * wrapped connection.
 */
using SQLite;

namespace DorvaLin.Core.Storage.Common.SQLite
{
	/// <summary>
	/// Carries one query column into a property named Result, which matches the "as Result" alias
	/// that GetDistinctValues puts in its SQL.
	/// </summary>
	public class SimpleResult<T>
	{
		public T Result { get; set; }
	}

	public class SQLiteConnectionFactory : ISQLiteConnectionFactory
	{
		public ISQLiteConnectionWrapper Create(string databasePath)
		{
			return new SQLiteConnectionWrapper(databasePath);
		}
	}
}
