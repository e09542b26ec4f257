/*
 * Assembly-only extension of the app repository that returns all app definitions, those for a
 * target client, and a Try lookup by app id and client.
 */
using System.Collections.Generic;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.Model.InApp
{
    internal interface IInternalAppDefinitionRepository : IInAppDefinitionRepository
    {
        IEnumerable<InAppDefinition> AllAppDefinitions { get; }

        IEnumerable<InAppDefinition> GetAppDefinitionsForClient(TargetClient targetClient);

        bool TryGetAppDefinitionForClient(string appId, TargetClient targetClient, out InAppDefinition appDefinition);
    }
}
