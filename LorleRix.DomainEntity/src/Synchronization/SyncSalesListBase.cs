/*
 * Sales lists for sync: a type, a list id and the items. An address sales list returns its address
 * GUID as the list id, so it needs no separate identifier.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace LorleRix.DomainEntity.Synchronization
{
    public class SyncSalesListBase : ISyncSalesListBase
    {
        public SyncSalesListType Type { get; set; }

        public virtual GUID ListId { get; set; }

        public IEnumerable<IDataObject> Items { get; set; }
    }

    public sealed class SyncSalesList : SyncSalesListBase, ISyncSalesList
    {
        public string Name { get; set; }
    }

    public sealed class SyncAddressSalesList : SyncSalesListBase, ISyncAddressSalesList
    {
        /// <summary>
        /// Reading ListId on an address list always returns AddressGuid.
        /// </summary>
        public override GUID ListId => AddressGuid;

        public GUID AddressGuid { get; set; }
    }
}
