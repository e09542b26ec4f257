/*
 * Loads the crafty definitions, removes apps that configuration lists as disabled, stores the
 * result in the definition repository and then adds stub object type definitions for names that
 * have none. Stub names come from two sources: types referenced by the loaded definitions, and
 * types named in the session's SmartSearch and Dossier settings. The loaded instance is returned
 * after pruning.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Configuration;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Storage.Metadata;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Initialization
{
    public class CraftyDefinitionsInitializer
    {
        private readonly IMetadataRepository _metadataRepository;
        private readonly IDefinitionRepository _definitionRepository;
        private readonly IAppConfiguration _appConfiguration;
        private readonly ISession _session;

        public CraftyDefinitionsInitializer(
            IMetadataRepository metadataRepository,
            IDefinitionRepository definitionRepository,
            IAppConfiguration appConfiguration,
            ISession session)
        {
            _metadataRepository = metadataRepository;
            _definitionRepository = definitionRepository;
            _appConfiguration = appConfiguration;
            _session = session;
        }

        public virtual async Task<CraftyDefinitions> InitializeAsync()
        {
            var craftyDefinitions = await _metadataRepository.GetCraftyDefinitionsAsync();
            // FillRepositories runs first because the stub pass configures and queries
            // _definitionRepository.ObjectTypes, so the pruned definitions must already be stored
            // there.
            FillRepositories(craftyDefinitions);
            GenerateUndefinedObjectTypeDefinitions(craftyDefinitions);

            return craftyDefinitions;
        }

        private void FillRepositories(CraftyDefinitions craftyDefinitions)
        {
            // Removal happens before Set, so the repository receives no definitions for disabled
            // apps; the ids are copied into a list before the loop starts.
            foreach (var disabledAppId in _appConfiguration.DisabledAppIds.ToList())
            {
                craftyDefinitions.InApps.Remove(disabledAppId);
            }

            _definitionRepository.Set(craftyDefinitions);
        }

        private void GenerateUndefinedObjectTypeDefinitions(CraftyDefinitions definitions)
        {
            var referencedObjectTypes = definitions.ObjectTypeDefinitions.Values
                .Select(objectTypeDefinition => objectTypeDefinition.ObjectType);
            // Except also removes duplicates: with referenced types A, B, B and C and a definition
            // for A only, the stubs are B and C.
            var undefinedObjectTypes = definitions.ReferencedObjectTypes.Except(referencedObjectTypes);

            var undefinedObjectTypeArray = undefinedObjectTypes
                .ToArray();

            if (undefinedObjectTypeArray.Any())
                _definitionRepository.ObjectTypes.ConfigureStubObjectTypeDefinitions(undefinedObjectTypeArray);

            // SM and Dossier object types also need to be defined
            var objectTypeNames = GetSmartSearchObjectTypeNames()
                .Concat(GetDossierObjectTypeNames())
                .Distinct()
                .Where(objectTypeName =>
                    !_definitionRepository.ObjectTypes.TryGetObjectType(objectTypeName, out _))
                .ToArray();

            // The TryGetObjectType filter runs after the first stub pass, so a settings type that
            // is already defined or was just stubbed is skipped; Distinct drops names that appear
            // in both settings.
            if (objectTypeNames.Any())
                _definitionRepository.ObjectTypes.ConfigureStubObjectTypeDefinitions(objectTypeNames);
        }

        private System.Collections.Generic.IEnumerable<ObjectTypeName> GetSmartSearchObjectTypeNames()
        {
            // Empty when SmartSearch settings are missing or inactive, or when they have no object
            // type list.
            if (_session.Settings.SmartSearch?.IsActive != true || _session.Settings.SmartSearch.ObjectTypes == null)
                return Enumerable.Empty<ObjectTypeName>();
            return _session.Settings.SmartSearch.ObjectTypes;
        }

        private System.Collections.Generic.IEnumerable<ObjectTypeName> GetDossierObjectTypeNames()
        {
            return _session.Settings.Dossier?.AvailableObjectTypes ?? Array.Empty<ObjectTypeName>();
        }
    }
}
