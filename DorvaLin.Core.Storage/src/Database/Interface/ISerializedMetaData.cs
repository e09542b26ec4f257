/*
 * Pairs a metadata kind name with its serialized content, both as settable strings.
 */
namespace DorvaLin.Core.Storage.Database.Interface
{
	public interface ISerializedMetaData
	{
		string MetaDataType { get; set; }

		string Content { get; set; }
	}
}
