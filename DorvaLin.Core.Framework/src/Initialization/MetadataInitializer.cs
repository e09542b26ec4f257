/*
 * Loads metadata for every object type the definition repository knows. It then applies that
 * metadata to the repository and publishes it to the backend session. One bundle is created per
 * type name, and three loaders run concurrently, each filling its own properties of those shared
 * bundles: description and schema, appointment sync info, and address field relations. Only when
 * all loaders finish does the apply step run. It works out creation and editing suppression for
 * each type, configures the repository, and stores the bundles that have a description in the
 * session. Description and schema failures escape the call, while sync-info and field-relation
 * failures are only logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Logging;
using DorvaLin.Core.Base.Configuration;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.DSL.Model;
using LorleRix.Backend;
using LorleRix.Backend.Server.Feature;
using LorleRix.Backend.Session;
using LorleRix.Backend.Session.Metadata;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Description;
using LorleRix.DomainEntity.Schema;

namespace DorvaLin.Core.Framework.Initialization
{
    public class MetadataInitializer
    {
        private static readonly ILogger Logger = LogManager.Get<MetadataInitializer>();

        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IBackend _backend;
        private readonly IServerFeatureSet _serverFeatureSet;
        private readonly IBackendSession _backendSession;
        private readonly IObjectTypeNameConfiguration _objectTypeNameConfiguration;

        public MetadataInitializer(IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IBackend backend, 
            IServerFeatureSet serverFeatureSet, IBackendSession backendSession, IObjectTypeNameConfiguration objectTypeNameConfiguration)
        {
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;

            _backend = backend;

            _serverFeatureSet = serverFeatureSet;
            _backendSession = backendSession;

            _objectTypeNameConfiguration = objectTypeNameConfiguration;
        }

        /// <summary>
        /// Loading must finish before applying, so a failure while loading leaves the repository
        /// and session untouched.
        /// </summary>
        public virtual async Task InitializeAsync()
        {
            ObjectTypeMetadataBundles metadataBundles = await LoadMetadataBundlesAsync();

            ApplyMetadata(metadataBundles);
        }

        private async Task<ObjectTypeMetadataBundles> LoadMetadataBundlesAsync()
        {
            // Every repository type name gets an empty bundle up front, so the concurrent loaders
            // below only look up keys and never add them.
            ObjectTypeMetadataBundles metadataBundles = new ObjectTypeMetadataBundles(_objectTypeDefinitionRepository.ObjectTypeNames.Select(objectTypeName => new ObjectTypeMetadataBundle(objectTypeName)));

            // The three loaders run at the same time but write different bundle properties, so
            // they do not overwrite each other's results. Awaiting WhenAll rethrows a loader's
            // exception, which stops initialization.
            await Task.WhenAll(LoadDescriptionAndSchemaAsync(metadataBundles), LoadAppointmentSyncInfoAsync(metadataBundles), LoadAddressFieldRelationsAsync(metadataBundles));

            return metadataBundles;
        }

        private async Task LoadDescriptionAndSchemaAsync(ObjectTypeMetadataBundles metadataBundles)
        {
            // Uses one batched metadata request when the server offers that endpoint; otherwise it
            // falls back to separate schema and description requests for each type.
            if (_serverFeatureSet.MetadataEndpoint.IsAvailable)
                await LoadDescriptionAndSchemaUsingMetadataAsync(metadataBundles);
            else
                await LoadDescriptionAndSchemaSeparatelyAsync(metadataBundles);
        }

        private async Task LoadDescriptionAndSchemaUsingMetadataAsync(ObjectTypeMetadataBundles metadataBundles)
        {
            var metadata = await _backend.GetMetadata(metadataBundles.Keys);

            foreach (var metadataBundle in metadataBundles.Values)
            {
                ObjectTypeMetadata objectTypeMetadata;

                // A type missing from the batched response keeps a null Description and Schema,
                // and StoreBackendMetadata later leaves it out of the session metadata.
                if (metadata.TryGetObjectTypeMetadata(metadataBundle.ObjectTypeName, out objectTypeMetadata))
                {
                    metadataBundle.Description = objectTypeMetadata.Description;
                    metadataBundle.Schema = objectTypeMetadata.Schema;
                }
            }
        }

        private async Task LoadDescriptionAndSchemaSeparatelyAsync(ObjectTypeMetadataBundles metadataBundles)
        {
            // Starts one load per bundle concurrently; if any of them fails, the wrapped exception
            // is rethrown when WhenAll is awaited.
            await Task.WhenAll(metadataBundles.Select(metadataBundlePair => LoadMetadataBundleAsync(metadataBundlePair.Value)));
        }

        private async Task LoadMetadataBundleAsync(ObjectTypeMetadataBundle metadataBundle)
        {
            ObjectTypeName objectTypeName = metadataBundle.ObjectTypeName;
            
            try
            {
                var schemaTask = _backend.GetSchema(objectTypeName);
                var descriptionTask = _backend.GetDescription(objectTypeName);

                // Schema and description are requested in parallel, and reading Result afterwards
                // does not block because both tasks have completed.
                await Task.WhenAll(schemaTask, descriptionTask);
                
                metadataBundle.Description = descriptionTask.Result;
                metadataBundle.Schema = schemaTask.Result;
            }
            catch (Exception exception)
            {
                // Wraps the error with the type name so the caller can tell which type failed; the
                // exception still propagates and aborts initialization.
                throw new Exception($"Failed loading metadata for {objectTypeName}", exception);
            }
        }

        private async Task LoadAppointmentSyncInfoAsync(ObjectTypeMetadataBundles metadataBundles)
        {
            // Without the sync info endpoint, SyncInfo stays null for every bundle.
            if (!_serverFeatureSet.SyncInfoEndpoint.IsAvailable)
                return;

            try
            {
                ObjectTypeMetadataBundle metadataBundle;

                // Only the appointment type receives sync info, and only if the repository lists
                // that type.
                if (metadataBundles.TryGetValue(ObjectTypeNames.Appointment, out metadataBundle))
                {
                    metadataBundle.SyncInfo = await _backend.GetSyncInfo(ObjectTypeNames.Appointment);
                }
            }
            catch (Exception exception)
            {
                // Logged and swallowed, so initialization continues with a null SyncInfo for
                // appointments.
                Logger.Error("Failed loading appointment sync info.", exception);
            }
        }

        private async Task LoadAddressFieldRelationsAsync(ObjectTypeMetadataBundles metadataBundles)
        {
            try
            {
                ObjectTypeMetadataBundle metadataBundle;

                // Unlike sync info, this request is not gated by a server feature; it runs
                // whenever the address type is present.
                if (metadataBundles.TryGetValue(ObjectTypeNames.Address, out metadataBundle))
                {
                    metadataBundle.FieldRelationList = await _backend.GetAddressFieldRelations();
                }
            }
            catch (Exception exception)
            {
                // Logged and swallowed, leaving FieldRelationList null for the address bundle.
                Logger.Error("Failed loading address field relations.", exception);
            }
        }

        private void ApplyMetadata(ObjectTypeMetadataBundles metadataBundles)
        {
            foreach (ObjectTypeMetadataBundle metadataBundle in metadataBundles.Values)
            {
                bool suppressCreation, suppressEditing;

                // Suppression is decided at apply time, after loading, so feature availability is
                // read at that moment.
                DetermineSuppressedTypePermissions(metadataBundle.ObjectTypeName, out suppressCreation, out suppressEditing);

                _objectTypeDefinitionRepository.ConfigureMetadata(metadataBundle.ObjectTypeName, metadataBundle.Description, 
                    metadataBundle.Schema, metadataBundle.SyncInfo, metadataBundle.FieldRelationList, suppressCreation, suppressEditing);
            }

            // Runs after every type has been configured, and replaces the session's whole object
            // type list.
            StoreBackendMetadata(metadataBundles);
        }

        private void DetermineSuppressedTypePermissions(ObjectTypeName objectTypeName, out bool suppressCreation, out bool suppressEditing)
        {
            suppressCreation = false;
            suppressEditing = false;

            // The read-only list takes priority: a listed type is blocked from both creating and
            // editing, even if its creatable or editable feature is available.
            if (_objectTypeNameConfiguration.ReadOnlyObjectTypeNames.Contains(objectTypeName))
            {
                suppressCreation = true;
                suppressEditing = true;
            }
            else
            {
                Func<IFeature> feature;

                // Feature entries are factories invoked here. A type with no entry stays creatable
                // or editable, and one whose feature is unavailable has that action suppressed.
                if (_objectTypeNameConfiguration.CreatableTypeFeatures.TryGetValue(objectTypeName, out feature))
                {
                    if (!feature().IsAvailable)
                        suppressCreation = true;
                }

                if (_objectTypeNameConfiguration.EditableTypeFeatures.TryGetValue(objectTypeName, out feature))
                {
                    if (!feature().IsAvailable)
                        suppressEditing = true;
                }
            }
        }

        private void StoreBackendMetadata(ObjectTypeMetadataBundles metadataBundles)
        {
            // Types without a description are skipped. This query is deferred, so it reads the
            // bundles again each time the session enumerates it.
            IEnumerable<BackendObjectTypeMetadata> objectTypeMetadatas = metadataBundles
                .Where(metadataBundlePair => metadataBundlePair.Value.Description != null)
                .Select(metadataBundlePair => new BackendObjectTypeMetadata(metadataBundlePair.Key, metadataBundlePair.Value.Description, metadataBundlePair.Value.Schema, metadataBundlePair.Value.SyncInfo));
            
            _backendSession.Metadata.ObjectTypes = objectTypeMetadatas;
        }

        /// <summary>
        /// Maps each type name to its bundle, so loaders can find a bundle by name.
        /// </summary>
        private class ObjectTypeMetadataBundles : Dictionary<ObjectTypeName, ObjectTypeMetadataBundle>
        {
            public ObjectTypeMetadataBundles(IEnumerable<ObjectTypeMetadataBundle> metadataBundles)
            {
                foreach (ObjectTypeMetadataBundle metadataBundle in metadataBundles)
                {
                    // The indexer overwrites instead of throwing, so a repeated type name keeps
                    // only the last bundle created for it.
                    this[metadataBundle.ObjectTypeName] = metadataBundle;
                }
            }
        }

        /// <summary>
        /// A mutable holder for one type's metadata; each property stays null until a loader sets
        /// it.
        /// </summary>
        private class ObjectTypeMetadataBundle
        {
            public ObjectTypeName ObjectTypeName
            {
                get;
            }

            public DataObjectDescription Description
            {
                get;
                set;
            }

            public Schema Schema
            {
                get;
                set;
            }

            public SyncInfo SyncInfo
            {
                get;
                set;
            }

            public AddressFieldRelationList FieldRelationList
            {
                get;
                set;
            }

            public ObjectTypeMetadataBundle(ObjectTypeName objectTypeName)
            {
                ObjectTypeName = objectTypeName;
            }
        }
    }
}
