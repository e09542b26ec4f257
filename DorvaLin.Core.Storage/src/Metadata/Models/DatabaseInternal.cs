/*
 * Single-row table, kept at Id 1, that holds the stored database version.
 */
using SQLite;

namespace DorvaLin.Core.Storage.Metadata.Models
{
    public class DatabaseInternal
    {
        [PrimaryKey]
        public int Id { get; set; } = 1;
        public int Version { get; set; }
    }
}
