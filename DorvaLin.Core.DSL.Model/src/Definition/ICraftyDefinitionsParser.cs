/*
 * Turns a collection of app JSON documents, together with the apps version, into one combined
 * CraftyDefinitions result.
 */
using System.Collections.Generic;
using LorleRix.DomainEntity.Crafty;

namespace DorvaLin.Core.DSL.Model.Definition
{
    public interface ICraftyDefinitionsParser
    {
        CraftyDefinitions Parse(IReadOnlyCollection<CraftyAppsJson> craftyAppsJsons, CraftyAppsVersion craftyAppsVersion);
    }
}
