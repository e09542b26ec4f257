using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.DSL.Model.Common;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.Model.InApp
{
    /// <summary>
    /// The loaded apps by id. The apps of this client are those without target clients or with
    /// Mobile among them; AllAppDefinitions also holds the apps meant for other clients.
    /// </summary>
    public class InAppDefinitionRepository : IInternalAppDefinitionRepository, IWatchInAppDefinitionRepository
    {
        private IDictionary<string, InAppDefinition> _allAppDefinitions = new Dictionary<string, InAppDefinition>();

        public string AppsEtag { get; private set; }

        void IInAppDefinitionRepository.SetAppDefinitions(string etag, IDictionary<string, InAppDefinition> appDefinitions)
        {
            AppsEtag = etag;
            _allAppDefinitions = appDefinitions ?? new Dictionary<string, InAppDefinition>();
        }

        /// <exception cref="DefinitionNotFoundException">When this client has no app with the id.</exception>
        public InAppDefinition this[string inAppId] =>
            TryGetInApp(inAppId, out var inAppDefinition)
                ? inAppDefinition
                : throw new DefinitionNotFoundException("App", inAppId);

        /// <summary>The watch's view: the apps for the Watch client; null for an id it has no app for.</summary>
        InAppDefinition IWatchInAppDefinitionRepository.this[string inAppId] =>
            TryGetAppDefinitionForClient(inAppId, TargetClient.Watch, out var inAppDefinition) ? inAppDefinition : null;

        IEnumerable<InAppDefinition> IWatchInAppDefinitionRepository.InAppDefinitions => GetAppDefinitionsForClient(TargetClient.Watch);

        public bool TryGetInApp(string inAppId, out InAppDefinition inAppDefinition)
        {
            return TryGetAppDefinitionForClient(inAppId, TargetClient.Mobile, out inAppDefinition);
        }

        public IEnumerable<InAppDefinition> InAppDefinitions => GetAppDefinitionsForClient(TargetClient.Mobile);

        public IEnumerable<InAppDefinition> StandaloneInApps => InAppDefinitions.Where(inApp => inApp.Standalone);

        public bool ContainsInApp(string inAppId)
        {
            return TryGetInApp(inAppId, out _);
        }

        public IEnumerable<InAppDefinition> AllAppDefinitions => _allAppDefinitions.Values;

        public IEnumerable<InAppDefinition> GetAppDefinitionsForClient(TargetClient targetClient)
        {
            return _allAppDefinitions.Values.Where(inApp => IsForClient(inApp, targetClient));
        }

        public bool TryGetAppDefinitionForClient(string appId, TargetClient targetClient, out InAppDefinition appDefinition)
        {
            if (appId != null && _allAppDefinitions.TryGetValue(appId, out appDefinition) && IsForClient(appDefinition, targetClient))
            {
                return true;
            }

            appDefinition = null;
            return false;
        }

        private static bool IsForClient(InAppDefinition inAppDefinition, TargetClient targetClient)
        {
            return inAppDefinition.TargetClients == null || inAppDefinition.TargetClients.Contains(targetClient);
        }
    }
}
