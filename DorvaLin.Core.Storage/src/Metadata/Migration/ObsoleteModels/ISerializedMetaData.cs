/*
 * Older metadata record shape: a type name paired with content, both strings.
 */
namespace DorvaLin.Core.Storage.Metadata.Migration.ObsoleteModels
{
    public interface ISerializedMetaData
    {
        string MetaDataType { get; set; }

        string Content { get; set; }
    }
}
