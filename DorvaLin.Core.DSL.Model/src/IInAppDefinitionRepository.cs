/*
 * Looks up app definitions by app id through an indexer, a TryGet method or a contains check. It
 * also lists all apps or only the standalone ones.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.Model.InApp;

namespace DorvaLin.Core.DSL.Model
{
    public interface IInAppDefinitionRepository
    {
        /// <summary>
        /// Comes from the etag passed to SetAppDefinitions together with the app definitions.
        /// </summary>
        string AppsEtag { get; }

        /// <summary>
        /// Internal, so only this assembly can replace the app definitions and their etag together.
        /// </summary>
        internal void SetAppDefinitions(string etag, IDictionary<string, InAppDefinition> appDefinitions);

        InAppDefinition this[string inAppId] { get; }
        bool TryGetInApp(string inAppId, out InAppDefinition inAppDefinition);
        IEnumerable<InAppDefinition> InAppDefinitions { get; }
        IEnumerable<InAppDefinition> StandaloneInApps { get; }
        bool ContainsInApp(string inAppId);
    }
}
