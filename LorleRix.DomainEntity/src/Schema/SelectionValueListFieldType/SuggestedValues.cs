using System.Collections.Generic;
using Newtonsoft.Json;
using LorleRix.DomainEntity.Converters;

namespace LorleRix.DomainEntity.Schema.SelectionValueListFieldType
{
	/// <summary>
	/// Represents a list of suggested values.
	/// </summary>
	[JsonConverter(typeof(SuggestedValuesConverter))]
	public class SuggestedValues : List<PossibleValue>
	{
	}
}
