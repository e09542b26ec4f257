using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
namespace LorleRix.DomainEntity.Synchronization
{
	/// <summary>
	/// Serialized as the EnumMember strings; renaming a value string breaks the exchanged form.
	/// </summary>
	[JsonConverter(typeof(StringEnumConverter))]
	public enum SyncFeature
	{
		[EnumMember(Value = "LINK")] Link,
		[EnumMember(Value = "VIEW")] View,
		[EnumMember(Value = "SETTINGS")] Settings,
		[EnumMember(Value = "REBATE_AND_PRICE_LISTS")] RebateAndPriceLists,
		[EnumMember(Value = "DOSSIER")] Dossier
	}
}
