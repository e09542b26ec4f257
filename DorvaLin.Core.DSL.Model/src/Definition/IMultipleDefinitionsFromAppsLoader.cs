/*
 * Loads any number of definitions from app JSON, and out makes TDefinition covariant.
 */
using System.Collections.Generic;
using LorleRix.DomainEntity.Crafty;

namespace DorvaLin.Core.DSL.Model.Definition
{
    public interface IMultipleDefinitionsFromAppsLoader<out TDefinition>
    {
        IEnumerable<TDefinition> Load(IEnumerable<CraftyAppsJson> appsJsons);
    }
}
