/*
 * Builds the list of parent objects shown for one data object, using records in the local OpenSync
 * database. LoadLinkHierarchyAsync first asks the link database for at most one parent link per
 * configured parent type. It then appends a parent whose GUID is stored in a field of the source
 * record. Finally it loads each parent record to fill in a caption and description. Hierarchy
 * metadata for each source type is built on first use and kept in a session-aware cache, and each
 * metadata object also keeps its own cache of direct-parent queries per parent type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using VelreRa.Caching;
using LorleRix.Backend;
using LorleRix.Backend.Server.Feature;
using LorleRix.Backend.Services.Linking;
using LorleRix.DomainEntity;
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Storage.Common;
using DorvaLin.Core.Storage.Common.DatabaseHandler;
using DorvaLin.Core.Storage.Databases;
using DorvaLin.Core.Storage.OpenSync.Database.Model;
using DorvaLin.Core.Storage.OpenSync.Database.Serialization;

namespace DorvaLin.Core.Storage.OpenSync.Database
{
	public class LinkHierarchyDatabaseHandler : OpenSyncDatabaseHandlerBase, ILinkHierarchyDatabaseHandler
	{
		/// <summary>
		/// Wraps the hierarchy description of one source object type and turns it into the link
		/// queries used by LoadParentLinksAsync.
		/// </summary>
		private class LinkHierarchyMetadata
		{
			private readonly IBackendLinkHandler _backendLinkHandler;
			private readonly IObjectTypeDefinition _sourceObjectTypeDefinition;
			private readonly LinkHierarchyDescription _linkHierarchyDescription;

			/// <summary>
			/// Holds one entry per parent type that has been asked for. The entry is null when no
			/// direct query could be built, so that failed lookup is not repeated.
			/// </summary>
			private readonly IDictionary<ObjectTypeName, LinkQueryDescription> _directParentLinkQueryDescriptions =
				new Dictionary<ObjectTypeName, LinkQueryDescription>();

			public LinkQueryDescription IndirectParentLinkQueryDescription { get; }

			public ObjectTypeName[] ParentTypeNames => _linkHierarchyDescription.ParentObjectTypeNames;

			/// <summary>
			/// Returns null when the source type has no definition in the repository or the backend
			/// gives no hardcoded hierarchy description. Callers treat a null result as having no
			/// link-based parents.
			/// </summary>
			public static LinkHierarchyMetadata Create(
				IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
				IBackendLinkHandler backendLinkHandler,
				ObjectTypeName sourceObjectTypeName)
			{
				IObjectTypeDefinition sourceObjectTypeDefinition;
				if (!objectTypeDefinitionRepository.TryGetObjectTypeDefinition(sourceObjectTypeName, out sourceObjectTypeDefinition))
				{
					return null;
				}

				var hardcodedHierarchyDescription = backendLinkHandler.GetHardcodedHierarchyDescription(sourceObjectTypeName);
				if (hardcodedHierarchyDescription == null)
				{
					return null;
				}

				return new LinkHierarchyMetadata(backendLinkHandler, sourceObjectTypeDefinition, hardcodedHierarchyDescription);
			}

			private LinkHierarchyMetadata(
				IBackendLinkHandler backendLinkHandler,
				IObjectTypeDefinition sourceObjectTypeDefinition,
				LinkHierarchyDescription linkHierarchyDescription)
			{
				_backendLinkHandler = backendLinkHandler;
				_sourceObjectTypeDefinition = sourceObjectTypeDefinition;
				_linkHierarchyDescription = linkHierarchyDescription;

				// The transitive query sets only the attribute and leaves Direction unset. It is
				// reused for every ancestor above the first parent that is found.
				IndirectParentLinkQueryDescription = new LinkQueryDescription
				{
					Attribute = _linkHierarchyDescription.TransitiveParentLinkAttribute
				};
			}

			public LinkQueryDescription GetDirectParentLinkQueryDescription(ObjectTypeName parentObjectTypeName)
			{
				LinkQueryDescription directParentLinkQueryDescription;
				if (!_directParentLinkQueryDescriptions.TryGetValue(parentObjectTypeName, out directParentLinkQueryDescription))
				{
					string parentLinkAttribute;
					LinkDirection? linkDirection;
					// Only a HardcodedHierarchyDescription can supply a direct parent attribute. A
					// query is built only if that attribute exists and its direction can be
					// resolved; otherwise null is cached for this parent type.
					if (_linkHierarchyDescription is HardcodedHierarchyDescription hardcodedHierarchyDescription &&
						hardcodedHierarchyDescription.TryGetDirectParentLinkAttribute(parentObjectTypeName, out parentLinkAttribute) &&
						TryResolveLinkDirection(parentObjectTypeName, parentLinkAttribute, out linkDirection))
					{
						directParentLinkQueryDescription = new LinkQueryDescription
						{
							Attribute = parentLinkAttribute,
							Direction = linkDirection
						};
					}

					_directParentLinkQueryDescriptions[parentObjectTypeName] = directParentLinkQueryDescription;
				}

				return directParentLinkQueryDescription;
			}

			private bool TryResolveLinkDirection(
				ObjectTypeName targetObjectTypeName,
				string linkAttribute,
				out LinkDirection? linkDirection)
			{
				// Looks only at the source type's link descriptions toward this target type and
				// matches the attribute name ignoring case.
				var linkDescription = _sourceObjectTypeDefinition.LinkDescriptions[targetObjectTypeName]
					.FirstOrDefault(description =>
						string.Equals(description.LinkAttribute, linkAttribute, StringComparison.OrdinalIgnoreCase));
				if (linkDescription == null)
				{
					linkDirection = null;
					return false;
				}

				// Maps the backend's effective direction onto the query's LinkDirection. Any value
				// other than TargetSource or SourceTarget becomes BothWays.
				switch (_backendLinkHandler.ResolveEffectiveLinkDescriptionDirection(
					linkDescription,
					_sourceObjectTypeDefinition.ObjectType.Name,
					targetObjectTypeName))
				{
					case LinkDescriptionDirection.TargetSource:
						linkDirection = LinkDirection.TargetSource;
						break;
					case LinkDescriptionDirection.SourceTarget:
						linkDirection = LinkDirection.SourceTarget;
						break;
					default:
						linkDirection = LinkDirection.BothWays;
						break;
				}

				return true;
			}
		}

		private readonly ILinkDatabaseHandler _linkDatabaseHandler;
		private readonly IServerFeatureSet _serverFeatureSet;
		private readonly IBackendLinkHandler _backendLinkHandler;
		private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
		private readonly OfflineDataObjectUtil _offlineDataObjectUtil;
		/// <summary>
		/// Keyed by source type name and passed the session cache manager. The null results from
		/// LinkHierarchyMetadata.Create are stored here too.
		/// </summary>
		private readonly SessionAwareKeyValueCache<ObjectTypeName, LinkHierarchyMetadata> _linkHierarchyMetadataCache;

		public LinkHierarchyDatabaseHandler(
			IDatabaseRepository databaseRepository,
			ILinkDatabaseHandler linkDatabaseHandler,
			IServerFeatureSet serverFeatureSet,
			IBackendLinkHandler backendLinkHandler,
			IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
			OfflineDataObjectUtil offlineDataObjectUtil,
			ISessionAwareCacheManager sessionAwareCacheManager)
			: base(databaseRepository)
		{
			_linkDatabaseHandler = linkDatabaseHandler;
			_serverFeatureSet = serverFeatureSet;
			_backendLinkHandler = backendLinkHandler;
			_objectTypeDefinitionRepository = objectTypeDefinitionRepository;
			_offlineDataObjectUtil = offlineDataObjectUtil;
			_linkHierarchyMetadataCache = new SessionAwareKeyValueCache<ObjectTypeName, LinkHierarchyMetadata>(sessionAwareCacheManager);
		}

		/// <summary>
		/// The order of the result is: the link-based parents in configured order, then the
		/// GUID-field parent (if any) last. Captions are resolved only after both steps have run.
		/// </summary>
		public async Task<HierarchicalLinkParentList> LoadLinkHierarchyAsync(
			ObjectTypeName sourceObjectTypeName,
			GUID sourceGuid)
		{
			var parentLinks = await LoadParentLinksAsync(sourceObjectTypeName, sourceGuid);

			var dataObjectTags = parentLinks
				.Select(parentLink => new DataObjectTag(parentLink.Target.ObjectTypeName, parentLink.Target.Guid))
				.ToList();

			await AddGuidFieldBasedParentsAsync(sourceObjectTypeName, sourceGuid, dataObjectTags);

			return await ConvertTagsToParentsAsync(dataObjectTags);
		}

		private async Task<IEnumerable<LinkResultObject>> LoadParentLinksAsync(
			ObjectTypeName sourceObjectTypeName,
			GUID sourceGuid)
		{
			// Without this server feature, no link-based parents are loaded, but the GUID-field
			// parent is still added by the caller.
			if (!_serverFeatureSet.SyncReturnsPrimaryLinkParents.IsAvailable)
			{
				return Enumerable.Empty<LinkResultObject>();
			}

			var linkHierarchyMetadata = GetLinkHierarchyMetadata(sourceObjectTypeName);
			var parentTypeNames = linkHierarchyMetadata?.ParentTypeNames;
			if (parentTypeNames == null || !parentTypeNames.Any())
			{
				return Enumerable.Empty<LinkResultObject>();
			}

			var parentLinks = new List<LinkResultObject>();
			var recognizedParentTypeNames = false;
			// Types are tried from last to first, and each found link is inserted at the front, so
			// the result keeps the configured order. For example, with types [A, B, C]: C is tried
			// with its direct query and nothing is found; B is tried directly and found; then A is
			// tried with the transitive query. The result is [A-link, B-link].
			foreach (var parentTypeName in parentTypeNames.Reverse())
			{
				LinkQueryDescription parentLinkQueryDescription;
				// Once any parent has been found, every type further up is looked up through the
				// transitive attribute rather than its own direct attribute.
				if (recognizedParentTypeNames)
				{
					parentLinkQueryDescription = linkHierarchyMetadata.IndirectParentLinkQueryDescription;
				}
				else
				{
					parentLinkQueryDescription = linkHierarchyMetadata.GetDirectParentLinkQueryDescription(parentTypeName);
				}

				var parentLink = await LoadParentLinkAsync(sourceObjectTypeName, sourceGuid, parentTypeName, parentLinkQueryDescription);
				if (parentLink != null)
				{
					if (!recognizedParentTypeNames)
					{
						recognizedParentTypeNames = true;
					}

					parentLinks.Insert(0, parentLink);
				}
			}

			return parentLinks;
		}

		private async Task<LinkResultObject> LoadParentLinkAsync(
			ObjectTypeName sourceObjectTypeName,
			GUID sourceGuid,
			ObjectTypeName parentObjectTypeName,
			LinkQueryDescription parentLinkQueryDescription)
		{
			// A null query means the metadata could not resolve a direct attribute or direction
			// for this type, so the type is skipped without touching the database.
			if (parentLinkQueryDescription == null)
			{
				return null;
			}

			var parentLinks = await _linkDatabaseHandler.LoadLinks(
				sourceObjectTypeName,
				sourceGuid,
				parentObjectTypeName,
				new[] { parentLinkQueryDescription });

			// Only the first matching link is used, even if several are returned.
			return parentLinks.FirstOrDefault();
		}

		private async Task AddGuidFieldBasedParentsAsync(
			ObjectTypeName sourceObjectTypeName,
			GUID sourceGuid,
			List<DataObjectTag> parentDataObjectTags)
		{
			// Reads the hierarchy description straight from the backend handler rather than the
			// metadata cache. This step does not depend on the server feature check.
			var guidFieldParentDescription = _backendLinkHandler.GetHardcodedHierarchyDescription(sourceObjectTypeName)?.GuidFieldParentDescription;
			if (guidFieldParentDescription == null)
			{
				return;
			}

			var sourceDataObject = await LoadDataObjectAsync(sourceObjectTypeName, sourceGuid);
			if (sourceDataObject == null)
			{
				return;
			}

			var parentObjectTypeName = guidFieldParentDescription.ParentObjectTypeName;
			var parentGuidString = sourceDataObject.GetField<string>(guidFieldParentDescription.GuidFieldName);
			// A field that is missing, empty or not a valid GUID adds no parent. Nothing checks
			// whether the tag duplicates a link-based parent.
			if (!string.IsNullOrEmpty(parentGuidString) && GUID.IsValid(parentGuidString))
			{
				parentDataObjectTags.Add(new DataObjectTag(parentObjectTypeName, new GUID(parentGuidString)));
			}
		}

		private async Task<HierarchicalLinkParentList> ConvertTagsToParentsAsync(List<DataObjectTag> parentDataObjectTags)
		{
			// Parents start with a null caption and description. Both are filled in by
			// UpdateParentSummary below.
			var parents = new HierarchicalLinkParentList(parentDataObjectTags.Select(link => new HierarchicalLinkParent(
				link.ObjectTypeName,
				link.GGUID,
				null,
				null)))
				;

			var dataObjects = await LoadDataObjectsAsync(parentDataObjectTags);

			foreach (var parent in parents)
			{
				// A loaded object is matched on both GUID and type name. Parents whose record was
				// not found locally get null here, which selects the fallback caption.
				var parentDataObject = dataObjects.Objects.FirstOrDefault(dataObject =>
					dataObject.GGUID == parent.Guid && dataObject.ObjectTypeName == parent.ObjectTypeName);

				UpdateParentSummary(parent, parentDataObject);
			}

			return parents;
		}

		/// <summary>
		/// For a loaded record, the backend produces the summary. For a missing one, the caption is
		/// built from the type's singular display name (or the raw type name if that is empty) and
		/// the description is cleared.
		/// </summary>
		private void UpdateParentSummary(HierarchicalLinkParent parent, IDataObject parentDataObject)
		{
			if (parentDataObject != null)
			{
				var parentSummary = _backendLinkHandler.GenerateParentSummary(parentDataObject);
				parent.Caption = parentSummary.Caption;
				parent.Description = parentSummary.Description;
			}
			else
			{
				string caption;
				IObjectTypeDefinition objectTypeDefinition;
				if (_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(parent.ObjectTypeName, out objectTypeDefinition) &&
					!string.IsNullOrEmpty(objectTypeDefinition.DisplayNameSingular))
				{
					caption = objectTypeDefinition.DisplayNameSingular;
				}
				else
				{
					caption = (string)parent.ObjectTypeName;
				}

				// The localized unknown-parent text is formatted with the chosen caption as its
				// argument.
				parent.Caption = string.Format(DorvaLin.Core.Base.Resource.Strings.Strings.ParentWidgetUnknownParent, caption);
				parent.Description = string.Empty;
			}
		}

		/// <summary>
		/// Builds the metadata on a cache miss and stores the result, including a null result,
		/// under the source type name.
		/// </summary>
		private LinkHierarchyMetadata GetLinkHierarchyMetadata(ObjectTypeName sourceObjectTypeName)
		{
			LinkHierarchyMetadata linkHierarchyMetadata;
			if (!_linkHierarchyMetadataCache.TryGetValue(sourceObjectTypeName, out linkHierarchyMetadata))
			{
				linkHierarchyMetadata = LinkHierarchyMetadata.Create(_objectTypeDefinitionRepository, _backendLinkHandler, sourceObjectTypeName);
				_linkHierarchyMetadataCache[sourceObjectTypeName] = linkHierarchyMetadata;
			}

			return linkHierarchyMetadata;
		}

		private async Task<IDataObjectList> LoadDataObjectsAsync(IEnumerable<DataObjectTag> dataObjectTags)
		{
			// Starts all loads together and waits for every one. Tags whose record is not in the
			// local database are dropped, so the list can be shorter than the input.
			var dataObjects = await Task.WhenAll(dataObjectTags.Select(LoadDataObjectAsync));
			return new DataObjectList(dataObjects.Where(dataObject => dataObject != null));
		}

		private Task<IDataObject> LoadDataObjectAsync(DataObjectTag dataObjectTag)
		{
			return LoadDataObjectAsync(dataObjectTag.ObjectTypeName, dataObjectTag.GGUID);
		}

		/// <summary>
		/// Looks up the stored OpenSync record by the string forms of its GUID and type name.
		/// Returns null when no row matches; otherwise the row is converted into a data object.
		/// </summary>
		private async Task<IDataObject> LoadDataObjectAsync(ObjectTypeName objectTypeName, GUID gguid)
		{
			var connection = await GetConnectionAsync();

			var objectTypeNameString = objectTypeName.ToString();
			var gguidString = gguid.ToString();

			var openSyncDataObject = await connection.QueryFirstOrDefaultAsync<OpenSyncDataObject>(
				data =>
					data.Gguid == gguidString &&
					data.ObjectTypeName == objectTypeNameString);

			return openSyncDataObject != null ? _offlineDataObjectUtil.CreateDataObject(openSyncDataObject) : null;
		}
	}
}
