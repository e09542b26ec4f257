using SQLite;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Synchronization;

namespace DorvaLin.Core.Storage.OpenSync.Database.Model
{
    [Table(TableName)]
    public sealed class OpenSyncSalesList
    {
        public const string TableName = "salesList";

        /// <summary>
        /// The unique index orders Type before Guid, so one list id can exist once for each sales
        /// type.
        /// </summary>
        [Column("guid")]
        [NotNull]
        [Indexed(Name = "salesListPrimaryKey", Order = 2, Unique = true)]
        public string Guid
        {
            get;
            set;
        }

        [Column("type")]
        [NotNull]
        [Indexed(Name = "salesListPrimaryKey", Order = 1, Unique = true)]
        public OpenSyncSalesType Type
        {
            get;
            set;
        }

        [Column("name")]
        public string Name
        {
            get;
            set;
        }

        [Column("addressGuid")]
        public string AddressGuid
        {
            get;
            set;
        }

        public OpenSyncSalesList()
        {
        }

        public OpenSyncSalesList(ISyncSalesListBase syncSalesList)
        {
            Guid = syncSalesList.ListId;
            Name = ((syncSalesList as ISyncSalesList)?.Name);
            AddressGuid = ((syncSalesList as ISyncAddressSalesList)?.AddressGuid);

            // The runtime class decides between the address and plain kinds; the list type decides
            // between price and rebate.
            if (syncSalesList is SyncAddressSalesList)
                Type = syncSalesList.Type == SyncSalesListType.Price ? OpenSyncSalesType.AddressPrice : OpenSyncSalesType.AddressRebate;
            else
                Type = syncSalesList.Type == SyncSalesListType.Price ? OpenSyncSalesType.Price : OpenSyncSalesType.Rebate;
        }

        private bool Equals(OpenSyncSalesList other)
        {
            return Type == other.Type && string.Equals(Guid, other.Guid);
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((OpenSyncSalesList) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // The multiply may overflow; unchecked lets it wrap instead of throwing. A null
                // Guid hashes as 0.
                return ((int) Type*397) ^ (Guid != null ? Guid.GetHashCode() : 0);
            }
        }
    }
}
