/*
 * Creates team filters for an object type name, either for everything accessible or from given
 * entries with the default role.
 */
using System.Collections.Generic;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Team
{
    public interface ITeamFilterFactory
    {
        TeamFilter CreateAllAccessible(ObjectTypeName objectTypeName);
        TeamFilter CreateWithDefaultRole(ObjectTypeName objectTypeName, IEnumerable<TeamFilterEntry> teamFilterEntries);
    }
}
