/*
 * Builds team filters for an object type, either default or from given entries, optionally using
 * the object type's default role.
 */
using System.Collections.Generic;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data
{
   public interface ITeamFilterFactory
   {
      TeamFilter CreateDefault(ObjectTypeName objectTypeName, bool useDefaultObjectTypeRole = false);

      TeamFilter CreateWithEntries(ObjectTypeName objectTypeName, IEnumerable<TeamFilterEntry> teamFilterEntries,
                                   bool useDefaultObjectTypeRole = false);
   }
}
