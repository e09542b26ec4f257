/*
 * Contract for turning app JSON documents into a DefinitionCollection.
 */
using System.Collections.Generic;
using LorleRix.DomainEntity.Crafty;

namespace DorvaLin.Core.DSL.Model.Definition
{
    public interface IDefinitionJsonParser
    {
        DefinitionCollection Parse(IList<CraftyAppsJson> definitionJsons);
    }
}
