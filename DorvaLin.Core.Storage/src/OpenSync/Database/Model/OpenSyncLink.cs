using System;
using VelreRa.Extensions;
using SQLite;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Synchronization;

namespace DorvaLin.Core.Storage.OpenSync.Database.Model
{
    /// <summary>
    /// Guid is the only unique column; the composite index orders type names before GUIDs so links
    /// can be looked up by type pair.
    /// </summary>
    [Table(TableName)]
    public class OpenSyncLink
    {
        public const string TableName = "link";

        [Column("guid")]
        [Unique]
        public string Guid
        {
            get;
            set;
        }

        [Column("sourceObjectTypeName")]
        [NotNull]
        [Indexed(Name = "index", Order = 1)]
        public string LeftObjectTypeName
        {
            get;
            set;
        }

        [Column("sourceGuid")]
        [NotNull]
        [Indexed(Name = "index", Order = 3)]
        public string LeftGuid
        {
            get;
            set;
        }

        [Column("targetObjectTypeName")]
        [NotNull]
        [Indexed(Name = "index", Order = 2)]
        public string RightObjectTypeName
        {
            get;
            set;
        }

        [Column("targetGuid")]
        [NotNull]
        [Indexed(Name = "index", Order = 4)]
        public string RightGuid
        {
            get;
            set;
        }

        [Column("attribute")]
        public string Attribute
        {
            get;
            set;
        }

        [Column("leftRole")]
        public string LeftRole
        {
            get;
            set;
        }

        [Column("rightRole")]
        public string RightRole
        {
            get;
            set;
        }

        [Column("direction")]
        public string Direction
        {
            get;
            set;
        }

        [Column("offlineStatus")]
        public OpenSyncLinkStatus OfflineStatus
        {
            get;
            set;
        }

        public OpenSyncLink()
        {
        }

        public OpenSyncLink(LinkTableObject linkTableObject)
        {
            // Every link built from a LinkTableObject gets a new Guid, so building two rows from
            // the same source yields two distinct links.
            Guid = GUID.Generate().ToString();
            LeftObjectTypeName = linkTableObject.Left.ObjectTypeName;
            LeftGuid = linkTableObject.Left.Guid;
            RightObjectTypeName = linkTableObject.Right.ObjectTypeName;
            RightGuid = linkTableObject.Right.Guid;
            Attribute = linkTableObject.Attribute;
            LeftRole = linkTableObject.Left.Role;
            RightRole = linkTableObject.Right.Role;
            Direction = linkTableObject.Direction.ToStringValue();
        }

        /// <summary>
        /// Equality and hash use only Guid, so links that differ in endpoints but share a Guid
        /// count as equal.
        /// </summary>
        bool Equals(OpenSyncLink other)
        {
            return Guid.Equals(other.Guid);
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((OpenSyncLink)obj);
        }

        public override int GetHashCode()
        {
            return Guid.GetHashCode();
        }

        /// <summary>
        /// Keeps the same Guid, so the swapped link equals the original. LeftRole and RightRole are
        /// not copied.
        /// </summary>
        public static OpenSyncLink SwapTargetAndSource(OpenSyncLink link)
        {
            return new OpenSyncLink
            {
                LeftGuid = link.RightGuid,
                LeftObjectTypeName = link.RightObjectTypeName,
                RightGuid = link.LeftGuid,
                RightObjectTypeName = link.LeftObjectTypeName,
                Attribute = link.Attribute,
                Direction = link.Direction,
                Guid = link.Guid,
                OfflineStatus = link.OfflineStatus
            };
        }
    }
}
