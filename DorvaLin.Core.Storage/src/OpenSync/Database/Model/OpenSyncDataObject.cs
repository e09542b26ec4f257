using System;
using SQLite;
using DorvaLin.Core.Storage.Common;
using LorleRix.DomainEntity.Synchronization;

namespace DorvaLin.Core.Storage.OpenSync.Database.Model
{
    /// <summary>
    /// Each record type and GGUID pair is unique through the composite index "primaryKey", so the
    /// same GGUID may appear under different types.
    /// </summary>
    [Table(TableName)]
    public class OpenSyncDataObject
    {
        public const string TableName = "dataobject";

        [Column("objectTypeName")]
        [NotNull]
        [Indexed(Name = "primaryKey", Order = 1, Unique = true)]
        public string ObjectTypeName
        {
            get;
            set;
        }

        [Column("gguid")]
        [NotNull]
        [Indexed(Name = "primaryKey", Order = 2, Unique = true)]
        public string Gguid
        {
            get;
            set;
        }

        /// <summary>
        /// StartDate and EndDate are filled only for types with interval fields; they feed offline
        /// date range queries.
        /// </summary>
        [Column("startDate")]
        public DateTime? StartDate
        {
            get;
            set;
        }

        [Column("endDate")]
        public DateTime? EndDate
        {
            get;
            set;
        }

        [Column("favorite")]
        public FavorizationState FavorizationState
        {
            get;
            set;
        }

        [Column("content")]
        [NotNull]
        public string Content
        {
            get;
            set;
        }

        /// <summary>
        /// OriginalContent and ChangeDelta are set outside this mapping.
        /// </summary>
        [Column("originalContent")]
        public string OriginalContent
        {
            get;
            set;
        }

        [Column("changeType")]
        public SyncOperationType ChangeType
        {
            get;
            set;
        }

        [Column("changeDelta")]
        public string ChangeDelta
        {
            get;
            set;
        }

        [Column("parentGuid")]
        public string ParentGuid
        {
            get;
            set;
        }

        [Column("lastUsed")]
        public DateTime? LastUsed
        {
            get;
            set;
        }
    }
}
