using Newtonsoft.Json.Serialization;
using SQLite;
using DorvaLin.Core.Storage.Common;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Synchronization;

namespace DorvaLin.Core.Storage.OpenSync.Database.Model
{
    [Table(TableName)]
    public sealed class OpenSyncSalesListItem
    {
        public const string TableName = "salesListItem";

        [Column("guid")]
        [NotNull]
        [Indexed(Name = "salesListItemPrimaryKey", Order = 1, Unique = true)]
        public string Guid
        {
            get;
            set;
        }

        [Column("type")]
        [NotNull]
        [Indexed(Name = "salesListItemPrimaryKey", Order = 2, Unique = true)]
        public OpenSyncSalesType Type
        {
            get;
            set;
        }

        /// <summary>
        /// The lookup index puts product first, so item lookup by product, and by product and
        /// parent, can use it.
        /// </summary>
        [Column("parentGuid")]
        [NotNull]
        [Indexed(Name = "recalculationItemLookUp", Order = 2)]
        public string ParentGuid
        {
            get;
            set;
        }

        [Column("productGuid")]
        [NotNull]
        [Indexed(Name = "recalculationItemLookUp", Order = 1)]
        public string ProductGuid
        {
            get;
            set;
        }

        [Column("quantityFrom")]
        [NotNull]
        public decimal QuantityFrom
        {
            get;
            set;
        }

        [Column("price")]
        public decimal? Price
        {
            get;
            set;
        }

        [Column("rebate")]
        public decimal? Rebate
        {
            get;
            set;
        }

        [Column("currency")]
        public string Currency
        {
            get;
            set;
        }

        [Column("originalEntry")]
        [NotNull]
        public string OriginalEntry
        {
            get;
            set;
        }

        public OpenSyncSalesListItem()
        {
        }

        public OpenSyncSalesListItem(IDataObject salesItem) : this()
        {
            Guid = salesItem.GGUID;
            Type = GetSalesListType(salesItem);
            ParentGuid = salesItem.GetField<string>("PARENTGUID");
            ProductGuid = salesItem.GetField<string>("PRODUCTGUID");
            // A missing QUANTITYFROM is stored as 0 because the column is NOT NULL.
            QuantityFrom = salesItem.GetField<decimal?>("QUANTITYFROM") ?? 0;
            Price = salesItem.GetField<decimal?>("PRICE");
            Currency = salesItem.GetField<string>("CURRENCYNAT");
            // REBATE is read as a decimal, so a fractional rebate is kept in this column.
            Rebate = salesItem.GetField<decimal?>("REBATE");
            // The full record is kept in content form, so fields not mapped to columns can be
            // restored.
            OriginalEntry = EntityJsonConverter.Serialize(salesItem, ContentContractResolver);
        }

        private static OpenSyncSalesType GetSalesListType(IDataObject salesItem)
        {
            // PARENTTABLENAME is read as ObjectTypeName first, with a plain string as the
            // fallback.
            string tableName = salesItem.GetField<ObjectTypeName>("PARENTTABLENAME") ?? salesItem.GetField<string>("PARENTTABLENAME");
            bool isAddress = "ADDRESS".Equals(tableName);

            // Items of any type other than ITDPRICE count as rebates.
            if (salesItem.ObjectTypeName == (ObjectTypeName)"ITDPRICE")
                return isAddress ? OpenSyncSalesType.AddressPrice : OpenSyncSalesType.Price;

            return isAddress ? OpenSyncSalesType.AddressRebate : OpenSyncSalesType.Rebate;
        }

        private bool Equals(OpenSyncSalesListItem other)
        {
            return string.Equals(Guid, other.Guid) && Type == other.Type;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            var other = obj as OpenSyncSalesListItem;
            return other != null && Equals(other);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Guid must not be null here, unlike in the other hash codes.
                return (Guid.GetHashCode() * 397) ^ (int) Type;
            }
        }

        private static readonly IContractResolver ContentContractResolver = new Serialization.DataObjectContentContractResolver();
    }

    public sealed class OpenSyncSalesTag
    {
        public OpenSyncSalesTag(string guidString, OpenSyncSalesType salesType)
        {
            GuidString = guidString;
            SalesType = salesType;
        }

        /// <summary>
        /// Builds a tag for address lists, turning Price into AddressPrice and anything else into
        /// AddressRebate.
        /// </summary>
        internal static OpenSyncSalesTag CreateForAddress(string guidString, SyncSalesListType salesListType)
        {
            OpenSyncSalesType salesType = salesListType == SyncSalesListType.Price ? OpenSyncSalesType.AddressPrice : OpenSyncSalesType.AddressRebate;
            return new OpenSyncSalesTag(guidString, salesType);
        }

        public string GuidString { get; }

        public OpenSyncSalesType SalesType { get; }

        public bool IsForAddress => SalesType == OpenSyncSalesType.AddressPrice || SalesType == OpenSyncSalesType.AddressRebate;

        private bool Equals(OpenSyncSalesTag other)
        {
            return string.Equals(GuidString, other.GuidString) && SalesType == other.SalesType;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            var other = obj as OpenSyncSalesTag;
            return other != null && Equals(other);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return ((GuidString != null ? GuidString.GetHashCode() : 0) * 397) ^ (int) SalesType;
            }
        }
    }
}
