/*
 * Builds the list of primary-link parents for one stored object, each with a caption for display.
 * LoadPrimaryLinkParentsAsync drives the flow. Link-based parents come from the link database,
 * only when the server feature is available. Parents named by GUID fields on the source object are
 * then appended. Finally each tag is looked up in the local OpenSyncDataObject table to produce
 * its caption. Per-type parent metadata and the transitive link query description are computed
 * lazily and held in the caches built in the constructor, so repeated calls for the same type
 * reuse them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Caching;
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using LorleRix.DomainEntity;
using LorleRix.Backend.Interface.Linking;
using DorvaLin.Core.Storage.Common;
using DorvaLin.Core.Storage.Common.DatabaseHandler;
using DorvaLin.Core.Storage.Common.SQLite;
using DorvaLin.Core.Storage.OpenSync.Database.Model;
using DorvaLin.Core.Storage.OpenSync.Database.Serialization;
using LorleRix.Backend.Interface.Server.Feature;
using DorvaLin.Core.Storage.LocalFileStorage;

namespace DorvaLin.Core.Storage.OpenSync.Database
{
    public class PrimaryLinkDatabaseHandler : DatabaseHandlerBase, IPrimaryLinkDatabaseHandler
    {
        private readonly ILinkDatabaseHandler _linkDatabaseHandler;
        private readonly IServerFeatureSet _serverFeatureSet;
        private readonly IBackendLinkHandler _backendLinkHandler;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly OfflineDataObjectUtil _offlineDataObjectUtil;

        private readonly SessionAwareKeyValueCache<ObjectTypeName, PrimaryLinkMetadata> _primaryLinkMetadataCache;
        private readonly SessionAwareLazy<LinkQueryDescription> _transitivePrimaryLinkQueryDescriptionLazy;

        public PrimaryLinkDatabaseHandler(IOpenSyncDatabaseMaintainer openSyncDatabaseMaintainer,
                        IStorageItemRepository storageItemRepository,
                        ISQLiteConnectionFactory sqLiteConnectionFactory,
                        ILinkDatabaseHandler linkDatabaseHandler,
                        IServerFeatureSet serverFeatureSet,
                        IBackendLinkHandler backendLinkHandler,
                        IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
                        OfflineDataObjectUtil offlineDataObjectUtil,
                        ISessionAwareCacheManager sessionAwareCacheManager)
            : base(openSyncDatabaseMaintainer, storageItemRepository, sqLiteConnectionFactory)
        {
            _linkDatabaseHandler = linkDatabaseHandler;
            _serverFeatureSet = serverFeatureSet;
            _backendLinkHandler = backendLinkHandler;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _offlineDataObjectUtil = offlineDataObjectUtil;

            // Both caches take the session-aware cache manager. The lazy value is produced by
            // GetTransitivePrimaryLinkQueryDescription on first access.
            _primaryLinkMetadataCache = new SessionAwareKeyValueCache<ObjectTypeName, PrimaryLinkMetadata>(sessionAwareCacheManager);
            _transitivePrimaryLinkQueryDescriptionLazy = new SessionAwareLazy<LinkQueryDescription>(sessionAwareCacheManager, GetTransitivePrimaryLinkQueryDescription);
        }

        /// <summary>
        /// Link-based parents come first, in ParentTypeNames order, followed by GUID-field parents
        /// in the order the backend link handler yields them. Parents whose objects are not stored
        /// locally still appear, with a fallback caption.
        /// </summary>
        public async Task<PrimaryLinkParentList> LoadPrimaryLinkParentsAsync(ObjectTypeName sourceObjectTypeName, GUID sourceGuid)
        {
            var parentLinks = await LoadParentLinksAsync(sourceObjectTypeName, sourceGuid);
            var parentDataObjectTags = parentLinks.Select(parentLink => new DataObjectTag(parentLink.Target.ObjectTypeName, parentLink.Target.Guid)).ToList();
            await AddGuidFieldBasedParentsAsync(sourceObjectTypeName, sourceGuid, parentDataObjectTags);
            return await ConvertTagsToPrimaryLinkParentsAsync(parentDataObjectTags);
        }
        
        private async Task<IEnumerable<LinkResultObject>> LoadParentLinksAsync(ObjectTypeName sourceObjectTypeName, GUID sourceGuid)
        {
            // Without this server feature no link-based parents are returned, but
            // LoadPrimaryLinkParentsAsync still adds the GUID-field parents.
            if (!_serverFeatureSet.SyncReturnsPrimaryLinkParents.IsAvailable)
                return Enumerable.Empty<LinkResultObject>();

            // Parent type names come from the cached per-type metadata, and an empty list means
            // there is nothing to query.
            var allParentLinkObjectTypeNames = GetPrimaryLinkMetadata(sourceObjectTypeName).ParentTypeNames;
            if (!allParentLinkObjectTypeNames.Any())
                return Enumerable.Empty<LinkResultObject>();

            var parentLinks = new List<LinkResultObject>();
            bool directParentFound = false;
            // Walks the parent types from last to first. Until one link is found, each type uses
            // its own query description; after that, the transitive description is used. Insert(0)
            // restores the original order: with ParentTypeNames [A, B, C], if C has no link and B
            // does, A is then queried transitively and the result is [A, B].
            foreach (var parentObjectTypeName in allParentLinkObjectTypeNames.Reverse())
            {
                // A null description from either source makes LoadParentLinkAsync return null, so
                // that type is skipped.
                var parentLinkQueryDescription = directParentFound ? 
                    _transitivePrimaryLinkQueryDescriptionLazy.Value :
                    GetPrimaryLinkMetadata(sourceObjectTypeName).GetParentLinkQueryDescription(parentObjectTypeName);
                var parentLink = await LoadParentLinkAsync(sourceObjectTypeName, sourceGuid, parentObjectTypeName, parentLinkQueryDescription);
                if (parentLink != null)
                {
                    if (!directParentFound)
                        directParentFound = true;
                    parentLinks.Insert(0, parentLink);
                }
            }
            return parentLinks;
        }

        private async Task<LinkResultObject> LoadParentLinkAsync(ObjectTypeName sourceObjectTypeName, GUID sourceGuid, ObjectTypeName parentObjectTypeName, LinkQueryDescription parentLinkQueryDescription)
        {
            if (parentLinkQueryDescription == null)
                return null;

            // Only the first returned link counts as the parent for this type.
            var links = await _linkDatabaseHandler.LoadLinks(sourceObjectTypeName, sourceGuid, parentObjectTypeName, new[] { parentLinkQueryDescription });
            return links.FirstOrDefault();
        }

        private async Task AddGuidFieldBasedParentsAsync(ObjectTypeName sourceObjectTypeName, GUID sourceGuid, List<DataObjectTag> parentDataObjectTags)
        {
            // The source object is loaded once, and only if at least one GUID field pair exists.
            // If it is not stored locally, the method returns without adding anything.
            var backendLinkHandlerParentsByGuidField = _backendLinkHandler.GetParentGuidFields(sourceObjectTypeName);
            IDataObject sourceObject = null;
            foreach (var parentGuidFieldPair in backendLinkHandlerParentsByGuidField)
            {
                if (sourceObject == null)
                {
                    sourceObject = await LoadDataObjectAsync(sourceObjectTypeName, sourceGuid);
                    if (sourceObject == null)
                        return;
                }

                var parentObjectTypeName = parentGuidFieldPair.Key;
                var parentGuidString = sourceObject.GetField<string>(parentGuidFieldPair.Value);
                // Empty or invalid GUID strings are ignored, so only parseable values become tags.
                if (!string.IsNullOrEmpty(parentGuidString) && GUID.IsValid(parentGuidString))
                    parentDataObjectTags.Add(new DataObjectTag(parentObjectTypeName, new GUID(parentGuidString)));
            }
        }

        private async Task<PrimaryLinkParentList> ConvertTagsToPrimaryLinkParentsAsync(List<DataObjectTag> parentDataObjectTags)
        {
            // Each parent starts with a null caption and is kept even when its object cannot be
            // loaded.
            var emptyParentLinks = parentDataObjectTags.Select(link => new PrimaryLinkParent(link.ObjectTypeName, link.GGUID, null));
            var primaryLinkParents = new PrimaryLinkParentList(emptyParentLinks);

            var primaryLinkDataObjects = await LoadDataObjectsAsync(parentDataObjectTags);
            foreach (var primaryLinkParent in primaryLinkParents)
            {
                // Matches on both GUID and object type. The loaded list has dropped objects that
                // were not found, so it does not line up with the tags by index.
                var parentDataObject = primaryLinkDataObjects.Objects.FirstOrDefault(dataObject => dataObject.GGUID == primaryLinkParent.Guid && dataObject.ObjectTypeName == primaryLinkParent.ObjectTypeName);
                primaryLinkParent.Caption = GenerateParentCaption(primaryLinkParent.ObjectTypeName, parentDataObject);
            }
            return primaryLinkParents;
        }

        /// <summary>
        /// Uses the handler's caption for a loaded object. Otherwise it formats the unknown-parent
        /// string with the type's singular display name, or with the raw type name when there is no
        /// definition or display name.
        /// </summary>
        private string GenerateParentCaption(ObjectTypeName parentObjectTypeName, IDataObject parentDataObject)
        {
            if (parentDataObject != null)
                return _backendLinkHandler.GeneratePrimaryLinkCaption(parentDataObject);

            string primaryLinkParentDisplayName;
            if (_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(parentObjectTypeName, out var objectTypeDefinition)
                && !string.IsNullOrEmpty(objectTypeDefinition.DisplayNameSingular))
            {
                primaryLinkParentDisplayName = objectTypeDefinition.DisplayNameSingular;
            }
            else
            {
                primaryLinkParentDisplayName = (string)parentObjectTypeName;
            }
            return string.Format(Strings.ParentWidgetUnknownParent, primaryLinkParentDisplayName);
        }

        private PrimaryLinkMetadata GetPrimaryLinkMetadata(ObjectTypeName sourceObjectTypeName)
        {
            // Metadata is built once per source type and then reused from the cache.
            if (!_primaryLinkMetadataCache.TryGetValue(sourceObjectTypeName, out PrimaryLinkMetadata primaryLinkMetadata))
            {
                primaryLinkMetadata = new PrimaryLinkMetadata(sourceObjectTypeName, _objectTypeDefinitionRepository, _backendLinkHandler);
                _primaryLinkMetadataCache[sourceObjectTypeName] = primaryLinkMetadata;
            }
            return primaryLinkMetadata;
        }

        private LinkQueryDescription GetTransitivePrimaryLinkQueryDescription()
        {
            // An empty attribute yields null, which makes every transitive lookup in
            // LoadParentLinksAsync find nothing.
            var attributeName = _backendLinkHandler.TransitivePrimaryLinkAttribute;
            if (string.IsNullOrEmpty(attributeName))
            {
                return null;
            }
            else
            {
                return new LinkQueryDescription { Attribute = attributeName };
            }
        }

        private async Task<IDataObjectList> LoadDataObjectsAsync(IEnumerable<DataObjectTag> dataObjectTags)
        {
            // All loads start together and are awaited together; objects that are not found come
            // back null and are filtered out.
            var dataObjects = await Task.WhenAll(dataObjectTags.Select(LoadDataObjectAsync));
            return new DataObjectList { Objects = dataObjects.Where(dataObject => dataObject != null) };
        }

        private Task<IDataObject> LoadDataObjectAsync(DataObjectTag dataObjectTag)
        {
            return LoadDataObjectAsync(dataObjectTag.ObjectTypeName, dataObjectTag.GGUID);
        }

        private async Task<IDataObject> LoadDataObjectAsync(ObjectTypeName objectTypeName, GUID gguid)
        {
            var connection = await GetConnectionAsync();
            // Both keys are turned into strings before the query, which compares them with the
            // string columns Gguid and ObjectTypeName.
            string objectTypeNameString = objectTypeName.ToString();
            string gguidString = gguid.ToString();
            var openSyncDataObject = await connection.Table<OpenSyncDataObject>()
                                                    .Where(data => data.Gguid == gguidString && data.ObjectTypeName == objectTypeNameString)
                                                    .FirstOrDefaultAsync();
            // Returns null when no row matches; otherwise OfflineDataObjectUtil turns the row into
            // a data object.
            return openSyncDataObject != null ? _offlineDataObjectUtil.CreateDataObject(openSyncDataObject) : null;
        }

        /// <summary>
        /// Holds, for one source type, the ordered parent type names from its definition and a
        /// per-parent memo of link query descriptions.
        /// </summary>
        private class PrimaryLinkMetadata
        {
            private readonly IBackendLinkHandler _backendLinkHandler;
            private readonly ObjectTypeName _sourceObjectTypeName;

            public ObjectTypeName[] ParentTypeNames { get; }
            private readonly IDictionary<ObjectTypeName, LinkQueryDescription> _parentLinkQueryDescriptions = new Dictionary<ObjectTypeName, LinkQueryDescription>();

            public PrimaryLinkMetadata(ObjectTypeName sourceObjectTypeName, IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IBackendLinkHandler backendLinkHandler)
            {
                _sourceObjectTypeName = sourceObjectTypeName;
                _backendLinkHandler = backendLinkHandler;
                if (objectTypeDefinitionRepository.TryGetObjectTypeDefinition(sourceObjectTypeName, out var objectTypeDefinition))
                {
                    // A missing definition or parent list leaves an empty array, so callers can
                    // enumerate without null checks.
                    ParentTypeNames = objectTypeDefinition.PrimaryLinkParenTypeNames?.ToArray() ?? new ObjectTypeName[0];
                }
                else
                {
                    ParentTypeNames = new ObjectTypeName[0];
                }
            }

            public LinkQueryDescription GetParentLinkQueryDescription(ObjectTypeName parentObjectTypeName)
            {
                // A null result is stored too, so a parent type with no primary link attribute is
                // not looked up again.
                if (!_parentLinkQueryDescriptions.TryGetValue(parentObjectTypeName, out var parentLinkQueryDescription))
                {
                    if (_backendLinkHandler.TryGetPrimaryLinkAttribute(_sourceObjectTypeName, parentObjectTypeName, out var attribute, out var direction))
                        parentLinkQueryDescription = new LinkQueryDescription { Attribute = attribute, Direction = direction };

                    _parentLinkQueryDescriptions[parentObjectTypeName] = parentLinkQueryDescription;
                }
                return parentLinkQueryDescription;
            }
        }
    }
}
