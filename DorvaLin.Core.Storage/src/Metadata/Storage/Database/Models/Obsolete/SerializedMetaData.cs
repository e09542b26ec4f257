/*
 * Old meta row whose MetaDataType key selects the new Type and SubType through the migration's
 * dictionaries.
 */
using SQLite;

namespace DorvaLin.Core.Storage.Metadata.Storage.Database.Models.Obsolete
{
    public class SerializedMetaData
    {
        [PrimaryKey] public string MetaDataType { get; set; }

        public string Content { get; set; }
    }
}
