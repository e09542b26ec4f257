/*
 * Serializes smart tags into a filter string for a named table.
 */
using System.Collections.Generic;
using LorleRix.DomainEntity.Tagging;

namespace LorleRix.Backend.Services.Querying.Serializers
{
	public interface ISmartTagFilterSerializer
	{
		string Serialize(string tableName, IEnumerable<SmartTag> smartTags);
	}
}
