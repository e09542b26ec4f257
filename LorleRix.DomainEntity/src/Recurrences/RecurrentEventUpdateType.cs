/*
 * Two update scopes for recurring events, written as SINGLE and ALL.
 */
using System.Runtime.Serialization;

namespace LorleRix.DomainEntity.Recurrences
{
	public enum RecurrentEventUpdateType
	{
		[EnumMember(Value = "SINGLE")] Single, [EnumMember(Value = "ALL")] All
	}
}
