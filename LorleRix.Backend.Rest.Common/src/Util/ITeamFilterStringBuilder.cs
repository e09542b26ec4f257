/*
 * Contract for rendering a TeamFilter as a string through one method.
 */
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.Util
{
    public interface ITeamFilterStringBuilder
    {
        string BuildTeamFilterString(TeamFilter teamFilter);
    }
}
