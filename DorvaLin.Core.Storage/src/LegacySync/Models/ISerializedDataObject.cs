/*
 * Describes a data object kept as serialized content, with its identifier, ETag, type name, and
 * favorite and time-frame flags.
 */
using DorvaLin.Core.Storage.LegacySync.Models;

namespace DorvaLin.Core.Storage.LegacySync.Models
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
