using System;

namespace DorvaLin.Core.Storage.Databases.SQLite
{
    /// <summary>
    /// Represents the exception throws by the <see cref="SQLiteDatabase"/> class
    /// </summary>
    internal class SQLiteDatabaseException : Exception
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">A message of the exception</param>
        public SQLiteDatabaseException(string message) : base(message)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">A message of the exception</param>
        /// <param name="innerException">The inner exception</param>
        public SQLiteDatabaseException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
