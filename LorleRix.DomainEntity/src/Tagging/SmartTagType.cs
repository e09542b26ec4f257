/*
 * Tag origins; Unknown is 0, the default; the EnumMember texts are lowercase.
 */
using System.Runtime.Serialization;

namespace LorleRix.DomainEntity.Tagging
{
	public enum SmartTagType
	{
		Unknown = 0,
		[EnumMember(Value = "user")] User,
		[EnumMember(Value = "aia")] Aia,
		[EnumMember(Value = "thirdparty")] ThirdParty
	}
}
