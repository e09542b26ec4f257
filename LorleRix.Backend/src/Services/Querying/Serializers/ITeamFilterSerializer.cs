/*
 * Converts a TeamFilter into its serialized string form.
 */
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Services.Querying.Serializers
{
	public interface ITeamFilterSerializer
	{
		string Serialize(TeamFilter teamFilter);
	}
}
