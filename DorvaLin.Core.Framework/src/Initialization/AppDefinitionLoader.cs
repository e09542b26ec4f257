/*
 * Loads app definitions. It reads the bundled internal definitions from a local JSON file, fetches
 * the server's apps from the backend, parses both into one DefinitionCollection and stores that
 * collection in the definition repository. Server requests are narrowed by an app whitelist and by
 * target clients, each only when the server feature set reports support for that filter. Disabled
 * apps are removed before the collection is stored. Afterwards, object types that are referenced
 * but not defined, and smart-search object types the repository cannot resolve, get stub
 * definitions.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using DorvaLin.Core.Base.Configuration;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Common;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Definition;

using LorleRix.Backend;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Crafty;

namespace DorvaLin.Core.Framework.Initialization
{
    public class AppDefinitionLoader
    {
        /// <summary>
        /// The definition serializer resolves this name; internal apps come only from this file and
        /// not from the server.
        /// </summary>
        private const string INTERNAL_DSL_JSON_FILENAME = "internal.json";
        
        private readonly IDefinitionJsonSerializer _definitionJsonSerializer;
        private readonly IBackend _backend;
        private readonly IDefinitionRepository _definitionRepository;
        private readonly IDefinitionJsonParser _definitionJsonParser;
        private readonly IAppConfiguration _appConfiguration;
        private readonly IServerFeatureSet _serverFeatureSet;
        private readonly ISession _session;

        public AppDefinitionLoader(IDefinitionJsonSerializer definitionJsonSerializer, IBackend backend, IDefinitionRepository definitionRepository, IDefinitionJsonParser definitionJsonParser, IAppConfiguration appConfiguration, IServerFeatureSet serverFeatureSet, ISession session)
        {
            _definitionJsonSerializer = definitionJsonSerializer;
            _backend = backend;
            _definitionRepository = definitionRepository;
            _definitionJsonParser = definitionJsonParser;
            _appConfiguration = appConfiguration;
            _serverFeatureSet = serverFeatureSet;
            _session = session;
        }

        /// <summary>
        /// Returns the same collection that was also set on the repository.
        /// </summary>
        public virtual async Task<DefinitionCollection> Load()
        {
            return await LoadApplicationConfiguration();
        }
        
        private async Task<DefinitionCollection>  LoadApplicationConfiguration()
        {
            AppsJson internalApps = LoadInternalApps();

            return await LoadConfiguration(internalApps);
        }

        private async Task<DefinitionCollection> LoadConfiguration(AppsJson internalApps)
        {
            AppsJson serverApps = await LoadServerApps();

            // Internal apps are passed to the parser ahead of the server apps.
            var definitionsJsonArrayList = new List<AppsJson> { internalApps, serverApps };
            FillRepositories(definitionsJsonArrayList, out DefinitionCollection definitionCollection);

            // Must run after FillRepositories has set the repository, because stub definitions are
            // configured on the repository and the smart-search check asks it which types it
            // already knows.
            GenerateUndefinedObjectTypeDefinitions(definitionCollection);

            return definitionCollection;
        }

        private AppsJson LoadInternalApps()
        {
            return _definitionJsonSerializer.SerializeJsonDefinition(INTERNAL_DSL_JSON_FILENAME);
        }

        private async Task<AppsJson> LoadServerApps()
        {
            IEnumerable<string> whitelistedAppIds = GetWhitelistedAppIds();
            IEnumerable<TargetClient> targetClients = GetTargetClients();

            return await _backend.GetApps(whitelistedAppIds, targetClients);
        }

        private IEnumerable<string> GetWhitelistedAppIds()
        {
            // Without server support the whitelist is empty. With support, internal app ids are
            // left out, since internal apps are loaded from the local file.
            if (!_serverFeatureSet.CraftyEndpointSupportsAppWhitelisting.IsAvailable)
            {
                return Enumerable.Empty<string>();
            }

            return _appConfiguration.EnabledAppIds.Where(inAppId => !inAppId.IsInternalAppId());
        }

        private IEnumerable<TargetClient> GetTargetClients()
        {
            // Without server support, no target clients are sent.
            if (!_serverFeatureSet.CraftyEndpointSupportsTargetClientFiltering.IsAvailable)
            {
                return Enumerable.Empty<TargetClient>();
            }

            return _appConfiguration.TargetClients;
        }

        private void FillRepositories(IList<AppsJson> definitionsJsonArrayList, out DefinitionCollection definitionCollection)
        {
            definitionCollection = _definitionJsonParser.Parse(definitionsJsonArrayList);
            
            // Disabled apps are dropped after parsing, so they never reach the repository,
            // whichever source listed them.
            foreach (string disabledAppId in _appConfiguration.DisabledAppIds.ToList())
            {
                definitionCollection.InApps.Remove(disabledAppId);
            }
            
            _definitionRepository.Set(definitionCollection);
        }

        private void GenerateUndefinedObjectTypeDefinitions(DefinitionCollection definitions)
        {
            IEnumerable<ObjectType> definedObjectTypes = definitions.ObjectTypeDefinitions.Values.Select(objectTypeDefinition => objectTypeDefinition.ObjectType);
            // Except compares by ObjectType equality and removes duplicates, so each referenced
            // type that has no definition is stubbed once.
            ObjectType[] undefinedObjectTypes = definitions.ReferencedObjectTypes.Except(definedObjectTypes).ToArray();

            if (undefinedObjectTypes.Any())
            {
                _definitionRepository.ObjectTypes.ConfigureStubObjectTypeDefinitions(undefinedObjectTypes);
            }

            // Checked after the first stub pass and against the repository rather than the parsed
            // collection, so only the smart-search names that are still unresolved get stubs.
            ObjectTypeName[] forcedStubObjectTypeDefinitions = GetSmartSearchObjectTypeNames()
                .Where(objectTypeName => !_definitionRepository.ObjectTypes.TryGetObjectType(objectTypeName, out ObjectType _))
                .ToArray(); 
            
            if (forcedStubObjectTypeDefinitions.Any())
            {
                _definitionRepository.ObjectTypes.ConfigureStubObjectTypeDefinitions(forcedStubObjectTypeDefinitions);
            }
        }

        private IEnumerable<ObjectTypeName> GetSmartSearchObjectTypeNames()
        {
            // Missing smart-search settings, an inactive smart search or a missing type list all
            // mean no forced stubs.
            if (_session.Settings.SmartSearch == null
                || _session.Settings.SmartSearch.IsActive == false
                || _session.Settings.SmartSearch.ObjectTypes == null)
            {
                return Enumerable.Empty<ObjectTypeName>();
            }

            return _session.Settings.SmartSearch.ObjectTypes;
        }
    }
}
