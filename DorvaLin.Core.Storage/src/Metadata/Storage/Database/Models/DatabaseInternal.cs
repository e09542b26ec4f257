using SQLite;

namespace DorvaLin.Core.Storage.Metadata.Storage.Database.Models
{
    /// <summary>
    /// Holds the schema version of the metadata database as a single row; migrations read and
    /// rewrite it.
    /// </summary>
    public class DatabaseInternal
    {
        /// <summary>
        /// Every write uses Id 1, so InsertOrReplace overwrites the one row instead of adding more.
        /// </summary>
        [PrimaryKey] public int Id { get; set; } = 1; // we only have a single information entry

        public int Version { get; set; }
    }
}
