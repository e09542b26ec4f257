/*
 * Builds the app's definitions from two sources: a bundled JSON file of internal apps and the apps
 * returned by the backend. Both are parsed together and stored in the command, in-app, object-type
 * and scripting repositories. While parsing, every ObjectType instance created is recorded, so
 * that types which are referenced but not defined get stub definitions. Then, per object type
 * name, it fetches a description, schema and sync info from the backend, adjusts type permissions
 * and extends the repository with the results. Finally it hands the descriptions to the link
 * handler and adds virtual fields, in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Configuration;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Common;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Definition;
using DorvaLin.Core.DSL.Model.InApp;
using DorvaLin.Core.DSL.Model.Command;
using DorvaLin.Core.DSL.Model.InApp.Configuration;
using DorvaLin.Core.DSL.Model.InApp.Customization;
using DorvaLin.Core.DSL.Model.InApp.Network;
using DorvaLin.Core.DSL.Model.Scripting;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Definition;
using LorleRix.Backend.Interface;
using LorleRix.Backend.Interface.Linking;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Description;
using LorleRix.DomainEntity.Schema;

namespace DorvaLin.Core.DSL.ViewModel.Definition
{
    public class AppDefinitionLoader
    {
        /// <summary>
        /// Name of the bundled definition file that the internal apps are read from.
        /// </summary>
        private const string INTERNAL_DSL_JSON_FILENAME = "internal.json";

        private readonly IDefinitionJsonSerializer _definitionJsonSerializer;
        private readonly IBackend _backend;
        private readonly ICommandDefinitionRepository _commandRepository;
        private readonly IInAppDefinitionRepository _inAppRepository;
        private readonly IScriptingDefinitionRepository _scriptingDefinitionRepository;
        private readonly IObjectTypeDefinitionRepository _objectTypeRepository;
        private readonly IVirtualFieldHandlerRepository _virtualFieldHandlerRepository;
        private readonly IDefinitionModifierService _definitionModifierService;
        private readonly IFeatureSet _featureSet;
        private readonly IAppsJsonParser _appsJsonParser;
        private readonly IAppConfiguration _appConfiguration;
        private readonly IObjectTypeNameConfiguration _objectTypeNameConfiguration;
        private readonly IBackendLinkHandler _backendLinkHandler;

        /// <summary>
        /// Serialises the group of repository assignments in FillRepositories, so two fills cannot
        /// interleave their writes.
        /// </summary>
        private readonly object _fillRepositoriesLock = new object();

        public AppDefinitionLoader(IDefinitionJsonSerializer definitionJsonSerializer, IBackend backend,
            ICommandDefinitionRepository commandRepository, IInAppDefinitionRepository inAppRepository,
            IScriptingDefinitionRepository scriptingDefinitionRepository, IObjectTypeDefinitionRepository objectTypeRepository,
            IVirtualFieldHandlerRepository virtualFieldHandlerRepository, IDefinitionModifierService definitionModifierService,
            IFeatureSet featureSet, IAppsJsonParser appsJsonParser, IAppConfiguration appConfiguration,
            IObjectTypeNameConfiguration objectTypeNameConfiguration, IBackendLinkHandler backendLinkHandler)
        {
            _definitionJsonSerializer = definitionJsonSerializer;
            _backend = backend;
            _commandRepository = commandRepository;
            _inAppRepository = inAppRepository;
            _scriptingDefinitionRepository = scriptingDefinitionRepository;
            _objectTypeRepository = objectTypeRepository;
            _virtualFieldHandlerRepository = virtualFieldHandlerRepository;
            _definitionModifierService = definitionModifierService;
            _featureSet = featureSet;
            _appsJsonParser = appsJsonParser;
            _appConfiguration = appConfiguration;
            _objectTypeNameConfiguration = objectTypeNameConfiguration;
            _backendLinkHandler = backendLinkHandler;
        }

        /// <summary>
        /// Runs the whole loading chain before notifying the modifier service; if any step throws,
        /// OnDefinitionsLoaded is not reached.
        /// </summary>
        public virtual async Task Load()
        {
            await LoadApplicationConfiguration();

            _definitionModifierService.OnDefinitionsLoaded();
        }

        /// <summary>
        /// Forwards the settings notification to the modifier service.
        /// </summary>
        public virtual void OnSettingsLoaded()
        {
            _definitionModifierService.OnSettingsLoaded();
        }

        private async Task LoadApplicationConfiguration()
        {
            // Internal apps are read first and synchronously; only the server apps need a backend
            // round trip.
            var internalApps = LoadInternalApps();
            await LoadConfiguration(internalApps);
        }

        private async Task LoadConfiguration(AppsJson internalApps)
        {
            // Collects the ObjectType instances created while parsing; the set drops duplicates
            // when the same instance is raised twice.
            var referencedObjectTypes = new HashSet<ObjectType>();
            EventHandler objectTypeCreated = (sender, eventArgs) =>
            {
                var objectType = sender as ObjectType;
                if (objectType != null)
                {
                    referencedObjectTypes.Add(objectType);
                }
            };

            // Server apps are awaited before subscribing, so only instances created by the parse
            // below are captured.
            var serverApps = await LoadServerApps();
            var appsArrayList = new List<AppsJson> { internalApps, serverApps };
            // InstanceCreated is declared on the ObjectType type itself, not on one instance, so
            // the handler must be removed again; the finally does this even when parsing throws,
            // otherwise the closure would keep collecting.
            ObjectType.InstanceCreated += objectTypeCreated;
            try
            {
                FillRepositories(appsArrayList);
            }
            finally
            {
                ObjectType.InstanceCreated -= objectTypeCreated;
            }

            // Must run after FillRepositories, because it compares the captured types against the
            // object types now in the repository.
            GenerateUndefinedObjectTypeDefinitions(referencedObjectTypes);

            // Needs the stub definitions from the previous step, since the information is built
            // from every object type in the repository.
            await PopulateObjectTypeInformations();

            ExtendDefinitionsWithVirtualFields();
        }

        private AppsJson LoadInternalApps()
        {
            return _definitionJsonSerializer.SerializeJsonDefinition(INTERNAL_DSL_JSON_FILENAME);
        }

        private async Task<AppsJson> LoadServerApps()
        {
            var whitelistedAppIds = GetWhitelistedAppIds();
            return await _backend.GetApps(whitelistedAppIds);
        }

        /// <summary>
        /// Only with the whitelisting feature on is a list of enabled ids sent; internal ids are
        /// removed because internal apps come from the bundled file. With the feature off, an empty
        /// sequence is passed to GetApps.
        /// </summary>
        private IEnumerable<string> GetWhitelistedAppIds()
        {
            return _featureSet.AppWhitelisting.IsAvailable
                ? _appConfiguration.EnabledAppIds.Where(inAppId => !inAppId.IsInternalAppId())
                : Enumerable.Empty<string>();
        }

        private void FillRepositories(IList<AppsJson> definitionsJsonArrayList)
        {
            IDictionary<string, InAppDefinition> inApps;
            IDictionary<ObjectType, ObjectTypeDefinition> objectTypes;
            IDictionary<string, BaseCommandDefinition> commandDefinitions;
            AppNetworkDefinition inAppNetwork;
            ScriptingDefinition scriptingDefinition;
            IConfigurationDefinition configuration;
            ICustomizationDefinition customization;

            _appsJsonParser.Parse(definitionsJsonArrayList, out inApps, out objectTypes, out commandDefinitions, out inAppNetwork, out scriptingDefinition,
                out configuration, out customization);

            // A lookup gives fast Contains checks and, unlike a dictionary, does not throw on
            // duplicate disabled ids.
            var disabledAppIds = _appConfiguration.DisabledAppIds.ToLookup(x=>x);
            // Removes disabled apps from the parsed result, e.g. apps {A, B} with B disabled leave
            // {A}; a null result from the parser stays null.
            inApps = inApps?.Where(inApp => !disabledAppIds.Contains(inApp.Key)).ToDictionary(inApp => inApp.Key, inApp => inApp.Value);

            lock (_fillRepositoriesLock)
            {
                _commandRepository.Definitions = commandDefinitions;
                _inAppRepository.InApps = inApps;
                _objectTypeRepository.Definitions = objectTypes;
                _inAppRepository.AppNetwork = inAppNetwork;
                _inAppRepository.Configuration = configuration;
                _inAppRepository.Customization = customization;
                _scriptingDefinitionRepository.Definition = scriptingDefinition;
            }
        }

        private void GenerateUndefinedObjectTypeDefinitions(IEnumerable<ObjectType> objectTypeReferences)
        {
            // Set difference of referenced types minus defined types, e.g. referenced {X, Y} with
            // X defined gives [Y]; the repository is only called when something is missing.
            var undefinedObjectTypes = objectTypeReferences.Except(_objectTypeRepository.ObjectTypes).ToArray();
            if (undefinedObjectTypes.Any())
            {
                _objectTypeRepository.ConfigureStubObjectTypeDefinitions(undefinedObjectTypes);
            }
        }

        internal async Task PopulateObjectTypeInformations()
        {
            var objectTypeInformations = CreateObjectTypeInformations();
            await LoadObjectTypeInformations(objectTypeInformations);
            await ApplyObjectTypeInformations(objectTypeInformations);
        }

        private ObjectTypeInformations CreateObjectTypeInformations()
        {
            // Copied into a HashSet so each group's name is checked in constant time.
            var disabledObjectTypeNames = new HashSet<ObjectTypeName>(_objectTypeRepository.DisabledObjectTypeNames);
            // One information object per type name: two ObjectTypes sharing a name form one group
            // with both as associated types, and groups whose name is disabled are skipped.
            var objectTypeInformations =
                _objectTypeRepository.ObjectTypes.GroupBy(objectType => objectType.Name)
                    .Where(objectTypeNameGrouping => !disabledObjectTypeNames.Contains(objectTypeNameGrouping.Key))
                    .Select(objectTypeNameGroup => new ObjectTypeInformation(objectTypeNameGroup.Key, objectTypeNameGroup));

            return new ObjectTypeInformations(objectTypeInformations);
        }

        private async Task LoadObjectTypeInformations(ObjectTypeInformations objectTypeInformations)
        {
            // The feature flag picks between one combined metadata request and separate
            // schema/description/sync requests per type name.
            if (_featureSet.CombinedMetadataCall.IsAvailable)
            {
                await LoadObjectTypeInformationsUsingMetadata(objectTypeInformations);
            }
            else
            {
                await LoadObjectTypeInformationsSeparately(objectTypeInformations);
            }
        }

        private async Task LoadObjectTypeInformationsUsingMetadata(ObjectTypeInformations objectTypeInformations)
        {
            // A single backend request carries all type names that were collected.
            var metadata = await _backend.GetMetadata(objectTypeInformations.Keys);
            foreach (var objectTypeInformation in objectTypeInformations.Values)
            {
                var objectTypeName = objectTypeInformation.ObjectTypeName;
                ObjectTypeMetadata objectTypeMetadata;
                // A name missing from the metadata is skipped, so its description, schema and sync
                // info stay null and the apply steps ignore it.
                if (!metadata.TryGetObjectTypeMetadata(objectTypeName, out objectTypeMetadata))
                {
                    continue;
                }

                // Sync info is awaited one type at a time inside the loop, not in parallel.
                var syncInfo = await CreateSyncInfoTask(objectTypeName);

                objectTypeInformation.SetTypeInformation(objectTypeMetadata.Description, objectTypeMetadata.Schema, syncInfo);
            }
        }

        private async Task LoadObjectTypeInformationsSeparately(ObjectTypeInformations objectTypeInformations)
        {
            // Starts the loads for all type names at once; if any load throws, WhenAll rethrows a
            // DefinitionLoadException.
            await Task.WhenAll(objectTypeInformations.Select(objectTypeInformationPair => LoadSingleObjectTypeInformation(objectTypeInformationPair.Value)));
        }

        private async Task ApplyObjectTypeInformations(ObjectTypeInformations objectTypeInformations)
        {
            // Types are processed one after another; permissions are set first so the repository
            // receives the adjusted description object.
            foreach (var objectTypeInformation in objectTypeInformations.Values)
            {
                SetTypeAvailability(objectTypeInformation);

                await ExtendObjectTypeInformation(objectTypeInformation);
            }

            // Runs after the loop, so the stored descriptions already carry the adjusted
            // permissions.
            StoreBackendObjectTypeInformation(objectTypeInformations);
        }

        private async Task ExtendObjectTypeInformation(ObjectTypeInformation objectTypeInformation)
        {
            // Each part is applied only when it was loaded; a null part leaves the repository
            // unchanged for that aspect.
            if (objectTypeInformation.Schema != null)
            {
                _objectTypeRepository.ExtendWithSchema(objectTypeInformation.Schema);
            }

            if (objectTypeInformation.Description != null)
            {
                //Dirty hack to get job categories to work, remove primarylink TASK which is for job activity
                HackRemoveJobPrimaryLinkingParentFromJob(objectTypeInformation.Description);

                _objectTypeRepository.ExtendWithDataObjectDescription(objectTypeInformation.Description);
            }

            if (objectTypeInformation.SyncInfo != null)
            {
                _objectTypeRepository.ExtendWithSyncInfo(objectTypeInformation.SyncInfo);
            }

            // ObjectTypeName is cast to string for the comparison; only the ADDRESS entry triggers
            // the address field lookup, and it covers every ObjectType sharing that name.
            if ((string)objectTypeInformation.ObjectTypeName == "ADDRESS")
            {
                await AddAddressFieldRelations(objectTypeInformation.AssociatedObjectTypes.ToArray());
            }
        }

        private static void HackRemoveJobPrimaryLinkingParentFromJob(DataObjectDescription dataObjectDescription)
        {
            // Only the TASK description is changed: TASK is removed from its own primary link
            // parents, e.g. [TASK, PROJECT] becomes [PROJECT]; the list is replaced, not edited in
            // place.
            if ((string)dataObjectDescription.ObjectTypeName != "TASK")
            {
                return;
            }
            dataObjectDescription.PrimaryLinkParenTypeNames = dataObjectDescription.PrimaryLinkParenTypeNames.Where(typeName => (string)typeName != "TASK").ToList();
        }

        private Task<SyncInfo> CreateSyncInfoTask(ObjectTypeName objectTypeName)
        {
            // Only APPOINTMENT asks the backend for sync info; every other type gets an already
            // completed task holding a SyncInfo that only names the type, so callers can await
            // either case the same way.
            if ((string)objectTypeName == "APPOINTMENT")
            {
                return _backend.GetSyncInfo(objectTypeName);
            }
            return Task.FromResult(new SyncInfo {DataObjectType = objectTypeName});
        }

        private async Task AddAddressFieldRelations(ObjectType[] objectTypes)
        {
            // Fetched once per call; each relation is then matched against every given type.
            var addressFieldRelations = (await _backend.GetAddressFieldRelations()).Objects;
            foreach (var addressFieldRelation in addressFieldRelations)
            {
                foreach (var objectType in objectTypes)
                {
                    var objectTypeDefinition = _objectTypeRepository.GetByObjectType(objectType);
                    var fieldName = addressFieldRelation.FieldName;
                    // A relation is attached only to fields the definition already has; when two
                    // relations name the same field, the later one overwrites the earlier.
                    if (objectTypeDefinition.Fields.ContainsKey(fieldName))
                    {
                        objectTypeDefinition.Fields[fieldName].AddressFieldRelation = addressFieldRelation;
                    }
                }
            }
        }

        private async Task LoadSingleObjectTypeInformation(ObjectTypeInformation objectTypeInformation)
        {
            var objectTypeName = objectTypeInformation.ObjectTypeName;
            try
            {
                // All three requests are started before any await, so they run at the same time.
                var schemaTask = _backend.GetSchema(objectTypeName);
                var descriptionTask = _backend.GetDescription(objectTypeName);
                var syncInfoTask = CreateSyncInfoTask(objectTypeName);

                await Task.WhenAll(schemaTask, descriptionTask, syncInfoTask);

                // Result does not block here because WhenAll has already completed all three
                // tasks.
                objectTypeInformation.SetTypeInformation(descriptionTask.Result, schemaTask.Result, syncInfoTask.Result);
            }
            catch (Exception e)
            {
                // Wraps any failure together with the type name, so the caller can tell which type
                // failed to load.
                throw new DefinitionLoadException(objectTypeName, e);
            }
        }

        private void SetTypeAvailability(ObjectTypeInformation objectTypeInformation)
        {
            // Types with no loaded description keep no permission change.
            if (objectTypeInformation.Description != null)
            {
                objectTypeInformation.Description.DataObjectTypePermission = CalculateTypePermission(objectTypeInformation.ObjectTypeName,
                    objectTypeInformation.Description.DataObjectTypePermission);
            }
        }

        /// <summary>
        /// Lowers a permission according to configuration. The backend value is never raised and
        /// never changed when it is below Readable. Example: Editable with the creatable feature
        /// configured but unavailable gives Readable, even if the editable feature is available,
        /// because the creatable check runs first. Feature factories are only invoked when the type
        /// name is in the matching map.
        /// </summary>
        private DataObjectTypePermission CalculateTypePermission(ObjectTypeName objectTypeName, DataObjectTypePermission actualPermission)
        {
            if (actualPermission < DataObjectTypePermission.Readable)
            {
                return actualPermission;
            }
            if (_objectTypeNameConfiguration.ReadOnlyObjectTypeNames.Contains(objectTypeName))
            {
                return DataObjectTypePermission.Readable;
            }
            Func<IFeature> creatableFeature;
            // Comparisons rely on the enum ordering Readable < Creatable < Editable that these
            // checks assume.
            if (actualPermission >= DataObjectTypePermission.Creatable && _objectTypeNameConfiguration.CreatableTypeFeatures.TryGetValue(objectTypeName, out creatableFeature)
                && !creatableFeature().IsAvailable)
            {
                return DataObjectTypePermission.Readable;
            }
            Func<IFeature> editableFeature;
            if (actualPermission >= DataObjectTypePermission.Editable && _objectTypeNameConfiguration.EditableTypeFeatures.TryGetValue(objectTypeName, out editableFeature)
                && !editableFeature().IsAvailable)
            {
                return DataObjectTypePermission.Creatable;
            }
            return actualPermission;
        }

        private void StoreBackendObjectTypeInformation(ObjectTypeInformations objectTypeInformations)
        {
            // Only names with a loaded description are stored, keyed by type name.
            var descriptions = objectTypeInformations.Where(objectTypeInformationPair => objectTypeInformationPair.Value.Description != null).ToDictionary
                (objectTypeInformationPair => objectTypeInformationPair.Key, objectTypeInformationPair => objectTypeInformationPair.Value.Description);

            _backendLinkHandler.StoreDescriptions(descriptions);
        }

        private void ExtendDefinitionsWithVirtualFields()
        {
            // Each repository definition is grouped by the name of its own ObjectType, so all
            // definitions sharing a name reach the virtual field handler together.
            var objectTypeDefinitions = _objectTypeRepository.ObjectTypes.Select(objectType => new
            {
                objectType,
                definition = _objectTypeRepository.GetByObjectType(objectType)
            }).GroupBy(a => a.definition.ObjectType.Name, a => a.definition).ToDictionary(grouping => grouping.Key, grouping => grouping.AsEnumerable());

            _virtualFieldHandlerRepository.ExtendObjectTypeDefinitions(objectTypeDefinitions);
        }

        /// <summary>
        /// Keyed by type name; a later entry with the same name would replace an earlier one,
        /// though GroupBy already yields unique names.
        /// </summary>
        private class ObjectTypeInformations : Dictionary<ObjectTypeName, ObjectTypeInformation>
        {
            public ObjectTypeInformations(IEnumerable<ObjectTypeInformation> objectTypeInformations)
            {
                foreach (var objectTypeInformation in objectTypeInformations)
                {
                    this[objectTypeInformation.ObjectTypeName] = objectTypeInformation;
                }
            }
        }

        /// <summary>
        /// Holds the results loaded for one type name; Description, Schema and SyncInfo stay null
        /// until SetTypeInformation is called, and a type skipped while loading metadata keeps them
        /// null.
        /// </summary>
        private class ObjectTypeInformation
        {
            public ObjectTypeName ObjectTypeName { get; }
            public IEnumerable<ObjectType> AssociatedObjectTypes { get; }

            public DataObjectDescription Description { get; private set; }
            public Schema Schema { get; private set; }
            public SyncInfo SyncInfo { get; private set; }

            public ObjectTypeInformation(ObjectTypeName objectTypeName, IEnumerable<ObjectType> associatedObjectTypes)
            {
                ObjectTypeName = objectTypeName;
                AssociatedObjectTypes = associatedObjectTypes;
            }

            /// <summary>
            /// All three values are replaced together, including with nulls, so one call defines
            /// the whole loaded state.
            /// </summary>
            public void SetTypeInformation(DataObjectDescription description, Schema schema, SyncInfo syncInfo)
            {
                Description = description;
                Schema = schema;
                SyncInfo = syncInfo;
            }
        }
    }
}
