/*
 * SQLite row for one cached metadata entry, identified by type and subtype together, holding
 * JSON-serialized content and an optional ETag. Equality and hashing use only that identity,
 * matching the composite unique index, so two entries that differ only in content or ETag compare
 * equal.
 */
using SQLite;
using LorleRix.DomainEntity;
using DorvaLin.Core.Storage.Common;
using DorvaLin.Core.Storage.Common.SQLite;

namespace DorvaLin.Core.Storage.Metadata.Models
{
    [Table(TableName)]
    public class MetadataInformation : IDeletable
    {
        public const string TableName = "metadata";
        internal const string ToBeRefreshedEtagValue = "to_be_refreshed";

        [NotNull, Column("type"), Indexed(Name = "primaryKey", Order = 1, Unique = true)]
        public MetadataType Type { get; set; }

        [NotNull, Column("content")]
        public string Content { get; set; }

        [Column("etag")]
        public string ETag { get; set; }

        [NotNull, Column("subtype"), Indexed(Name = "primaryKey", Order = 2, Unique = true)]
        public string SubType { get; set; } = "";

        public MetadataInformation()
        { }

        /// <summary>
        /// A null subtype becomes empty to satisfy the NotNull column. An explicit etag wins;
        /// otherwise the content's own ETag is used when it implements IETagObject, else the ETag
        /// stays null.
        /// </summary>
        public MetadataInformation(MetadataType type, object content, string subType = null, string etag = null)
        {
            Type = type;
            SubType = subType ?? "";
            Content = EntityJsonConverter.Serialize(content);
            ETag = etag ?? (content as IETagObject)?.ETag;
        }

        protected bool Equals(MetadataInformation other)
        {
            return Type == other.Type && string.Equals(SubType, other.SubType);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((MetadataInformation)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Example: type value 2 with subtype "" gives 794 XOR the empty string's hash.
                // Unchecked lets the multiply wrap instead of throwing.
                return ((int)Type * 397) ^ (SubType != null ? SubType.GetHashCode() : 0);
            }
        }
    }
}
