/*
 * Reads a definition file by name and returns it as a CraftyAppsJson.
 */
using LorleRix.DomainEntity.Crafty;

namespace DorvaLin.Core.DSL.Model.Definition
{
    public interface IDefinitionJsonSerializer
    {
        CraftyAppsJson SerializeJsonDefinition(string definitionFilename);
    }
}
