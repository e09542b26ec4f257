using System;

namespace DorvaLin.Core.Storage.Databases
{
    /// <summary>
    /// Represents a generic database connection exception that occurs during the opening of a database connection.
    /// </summary>
    public class DatabaseConnectionException : Exception
    {
        /// <summary>
        /// The inner exception carries the underlying failure that stopped the connection from
        /// opening.
        /// </summary>
        public DatabaseConnectionException(string message, Exception inner) : base(message, inner)
        {

        }
    }
}
