/*
 * Builds a single definition from all the supplied app JSON documents, and TDefinition is
 * covariant.
 */
using System.Collections.Generic;
using LorleRix.DomainEntity.Crafty;

namespace DorvaLin.Core.DSL.Model.Definition
{
    public interface ISingleDefinitionFromAppsLoader<out TDefinition>
    {
        TDefinition Load(IEnumerable<CraftyAppsJson> craftyAppsJsons);
    }
}
