/*
 * Row shape of the old per-type schema table, keyed by object type.
 */
using SQLite;

namespace DorvaLin.Core.Storage.Metadata.Migration.ObsoleteModels
{
    public class SerializedSchema
    {
        [PrimaryKey] public string ObjectType { get; set; }
        public string Content { get; set; }
    }
}
