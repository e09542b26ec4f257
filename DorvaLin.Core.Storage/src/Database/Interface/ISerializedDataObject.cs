/*
 * Describes a data object stored as strings: its GUID, ETag, type name and serialized content. It
 * also carries favorite and time-frame flags, and every member is settable.
 */
namespace DorvaLin.Core.Storage.Database.Interface
{
	public interface ISerializedDataObject
	{
		string GGUID { get; set; }

		string ETag { get; set; }

		string ObjectType { get; set; }

		string Content { get; set; }

		bool Favorite { get; set; }

		bool StoredForTimeFrame { get; set; }
	}
}
