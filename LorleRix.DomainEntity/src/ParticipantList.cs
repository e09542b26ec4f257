/*
 * A DataObjectList that serializes through ParticipantsConverter.
 */
using Newtonsoft.Json;
using LorleRix.DomainEntity.EntityConverter;

namespace LorleRix.DomainEntity
{
	[JsonConverter(typeof(ParticipantsConverter))]
	public class ParticipantList : DataObjectList
	{
	}
}
