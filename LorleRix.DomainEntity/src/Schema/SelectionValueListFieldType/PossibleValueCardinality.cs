/*
 * How many values a selection field holds; StringEnumConverter writes the EnumMember texts, so
 * ZeroToN appears as ZERO_TO_N in JSON.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LorleRix.DomainEntity.Schema.SelectionValueListFieldType
{
	[JsonConverter(typeof(StringEnumConverter))]
	public enum PossibleValueCardinality
	{
		[EnumMember(Value = "ONE")] One,
		[EnumMember(Value = "ONE_TO_N")] OneToN,
		[EnumMember(Value = "ZERO_TO_ONE")] ZeroToOne,
		[EnumMember(Value = "ZERO_TO_N")] ZeroToN
	}
}
