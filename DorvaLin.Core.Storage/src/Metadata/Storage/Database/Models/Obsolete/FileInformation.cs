/*
 * Row model of the obsolete files table, whose rows are identified by path and key together
 * through a unique composite index.
 */
using SQLite;

namespace DorvaLin.Core.Storage.Metadata.Storage.Database.Models.Obsolete
{
    [Table(TableName)]
    public class FileInformation
    {
        public const string TableName = "files";

        /// <summary>
        /// Order 1 of the unique primaryKey index, combined with Key at order 2.
        /// </summary>
        [Column("path")]
        [NotNull]
        [Indexed(Name = "primaryKey", Unique = true, Order = 1)]
        public string Path { get; set; }

        [Column("key")]
        [NotNull]
        [Indexed(Name = "primaryKey", Unique = true, Order = 2)]
        public string Key { get; set; }

        [Column("value")]
        [NotNull]
        public string Value { get; set; }
    }
}
