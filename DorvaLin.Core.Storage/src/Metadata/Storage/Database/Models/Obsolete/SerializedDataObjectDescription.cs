/*
 * Old description row keyed by ObjectType; its two fields become SubType and Content under
 * DataObjectDescription.
 */
using SQLite;

namespace DorvaLin.Core.Storage.Metadata.Storage.Database.Models.Obsolete
{
    public class SerializedDataObjectDescription
    {
        [PrimaryKey] public string ObjectType { get; set; }

        public string Content { get; set; }
    }
}
