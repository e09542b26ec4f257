/*
 * An etag for the set of apps, all in-app definitions, and an indexer by in-app id.
 */
using System.Collections.Generic;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.Model.InApp
{
    public interface IWatchInAppDefinitionRepository
    {
        string AppsEtag { get; }

        IEnumerable<InAppDefinition> InAppDefinitions { get; }

        InAppDefinition this[string inAppId] { get; }
    }
}
