/*
 * Row model of the metadata table. Each row is identified by its Type and SubType together,
 * through a unique composite index, and carries JSON content plus an optional ETag. The equality
 * members compare the same two fields, so rows match exactly when the index would see them as the
 * same entry.
 */
using SQLite;
using DorvaLin.Core.Storage.Common;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Metadata.Storage.Database.Models
{
    [Table(TableName)]
    public class MetadataInformation
    {
        public const string TableName = "metadata";
        internal const string ToBeRefreshedEtagValue = "to_be_refreshed";

        /// <summary>
        /// Order 1 in the unique index named primaryKey; together with SubType, each (type,
        /// subtype) pair can occur at most once.
        /// </summary>
        [Column("type")]
        [NotNull]
        [Indexed(Name = "primaryKey", Unique = true, Order = 1)]
        public MetadataType Type { get; set; }

        [Column("subtype")]
        [NotNull]
        [Indexed(Name = "primaryKey", Unique = true, Order = 2)]
        public string SubType { get; set; } = "";

        [Column("content")]
        [NotNull]
        public string Content { get; set; }

        [Column("etag")] public string ETag { get; set; }

        public MetadataInformation()
        {
            // for deserialization
        }

        public MetadataInformation(MetadataType type, object content, string subType = null, string etag = null)
        {
            Type = type;
            // A null subType is replaced so the NotNull column is satisfied.
            SubType = subType ?? "";
            Content = EntityJsonConverter.Serialize(content);
            // An explicit etag takes precedence. Otherwise the tag comes from the content when it
            // implements IETagObject, and it stays null in any other case.
            ETag = etag ?? (content as IETagObject)?.ETag;
        }

        protected bool Equals(MetadataInformation other)
        {
            return Type == other.Type && string.Equals(SubType, other.SubType);
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((MetadataInformation) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // unchecked lets the multiplication wrap on overflow instead of throwing. With a
                // null SubType the hash is simply (int)Type * 397.
                return ((int) Type * 397) ^ (SubType != null ? SubType.GetHashCode() : 0);
            }
        }
    }
}
