/*
 * SQLite table of string values addressed by a path and a key, which together form the unique
 * composite index named primaryKey.
 */
using SQLite;
using DorvaLin.Core.Storage.Common.SQLite;

namespace DorvaLin.Core.Storage.Metadata.Models
{
    [Table(TableName)]
    public class FileInformation : IDeletable
    {
        public const string TableName = "files";
        
        [NotNull, Column("path"), Indexed(Name = "primaryKey", Order = 1, Unique = true)]
        public string Path { get; set; }

        [NotNull, Column("key"), Indexed(Name = "primaryKey", Order = 2, Unique = true)]
        public string Key { get; set; }

        [NotNull, Column("value")]
        public string Value { get; set; }

        /// <summary>
        /// SQLite-net uses this parameterless constructor to create instances when it reads rows.
        /// </summary>
        public FileInformation()
        {}

        public FileInformation(string path, string key, string value)
        {
            Path = path;
            Key = key;
            Value = value;
        }
    }
}
