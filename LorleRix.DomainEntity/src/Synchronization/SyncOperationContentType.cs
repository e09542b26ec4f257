/*
 * Kinds of content a sync operation carries, which StringEnumConverter writes and reads as their
 * EnumMember texts, so AddressRebateList appears as ADDRESS_REBATELIST in JSON.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
namespace LorleRix.DomainEntity.Synchronization
{
	[JsonConverter(typeof(StringEnumConverter))]
	public enum SyncOperationContentType
	{
		[EnumMember(Value = "DATAOBJECT")] DataObject,
		[EnumMember(Value = "LINK")] Link,
		[EnumMember(Value = "VIEW")] View,
		[EnumMember(Value = "REBATELIST")] RebateList,
		[EnumMember(Value = "ADDRESS_REBATELIST")] AddressRebateList,
		[EnumMember(Value = "PRICELIST")] PriceList,
		[EnumMember(Value = "ADDRESS_PRICELIST")] AddressPriceList
	}
}
