/*
 * SQLite table row, keyed by Id (defaulting to 1), storing a version.
 */
using SQLite;

namespace DorvaLin.Core.Storage.Database.Model
{
    public class DatabaseInternal
    {
        [PrimaryKey]
        public int Id { get; set; } = 1;
        public int Version { get; set; }
    }
}
