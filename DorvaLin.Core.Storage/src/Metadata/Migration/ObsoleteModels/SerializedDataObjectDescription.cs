/*
 * Row shape of the old per-type description table, keyed by object type.
 */
using SQLite;

namespace DorvaLin.Core.Storage.Metadata.Migration.ObsoleteModels
{
    public class SerializedDataObjectDescription
    {
        [PrimaryKey] public string ObjectType { get; set; }
        public string Content { get; set; }
    }
}
