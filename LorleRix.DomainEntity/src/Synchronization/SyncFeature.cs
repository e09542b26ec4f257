/*
 * Sync capabilities, which StringEnumConverter writes as their EnumMember texts, so Links becomes
 * LINK and RebateAndPriceListData becomes REBATE_AND_PRICE_LISTS.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
namespace LorleRix.DomainEntity.Synchronization
{
	[JsonConverter(typeof(StringEnumConverter))]
	public enum SyncFeature
	{
		[EnumMember(Value = "LINK")] Links,
		[EnumMember(Value = "VIEW")] Views,
		[EnumMember(Value = "SETTINGS")] Settings,
		[EnumMember(Value = "REBATE_AND_PRICE_LISTS")] RebateAndPriceListData,
		[EnumMember(Value = "DOSSIER")] Dossier
	}
}
