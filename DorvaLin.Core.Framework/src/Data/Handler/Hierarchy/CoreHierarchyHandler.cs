/*
 * Finds and caches the hierarchies available for one core data object, keyed by hierarchy id
 * without regard to case. A hierarchy is looked up either by its id or by the parent object type
 * and the link definition to the parent. Both paths resolve a definition through the repository
 * for the data object's own type, then build a CoreHierarchy from the shared backend services and
 * store it, so later calls return the same instance. Ids that the id lookup finds to have no
 * definition are cached as null, so a repeated miss skips the repository.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.Handler.Link;
using DorvaLin.Core.Framework.Data.Hierarchy;
using DorvaLin.Core.Framework.Data.Hierarchy.Definition;
using DorvaLin.Core.Framework.Data.Linking;
using LorleRix.Backend;
using LorleRix.Backend.Server.Feature;
using LorleRix.Backend.Services.Linking;

namespace DorvaLin.Core.Framework.Data.Handler.Hierarchy {
	internal class CoreHierarchyHandler : CoreDataHandlerBase, ICoreHierarchyHandler {
		private readonly IBackend _backend;
		private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
		private readonly IServerFeatureSet _serverFeatureSet;
		private readonly IBackendLinkHandler _backendLinkHandler;
		private readonly ICoreInternalLinkHandler _linkHandler;
		private readonly ICoreHierarchyDefinitionRepository _hierarchyDefinitionRepository;

		/// <summary>
		/// A null value marks an id already known to have no definition; an absent key has not been
		/// looked up yet.
		/// </summary>
		private readonly IDictionary<string, CoreHierarchy> _hierarchies = new Dictionary<string, CoreHierarchy>(StringComparer.OrdinalIgnoreCase);

		public CoreHierarchyHandler([NotNull] IBackend backend, [NotNull] IObjectTypeDefinitionRepository objectTypeDefinitionRepository, [NotNull] IServerFeatureSet serverFeatureSet, [NotNull] IBackendLinkHandler backendLinkHandler, [NotNull] ICoreInternalLinkHandler linkHandler, [NotNull] ICoreHierarchyDefinitionRepository hierarchyDefinitionRepository, [NotNull] ICoreDataObject coreDataObject) : base(coreDataObject) {
			_backend = backend;
			_objectTypeDefinitionRepository = objectTypeDefinitionRepository;
			_serverFeatureSet = serverFeatureSet;
			_backendLinkHandler = backendLinkHandler;
			_linkHandler = linkHandler;
			_hierarchyDefinitionRepository = hierarchyDefinitionRepository;
		}

		/// <summary>
		/// Checks availability without creating the hierarchy. A cached null gives false, and an
		/// uncached id asks the repository on every call because nothing is stored here.
		/// </summary>
		public bool HierarchyAvailable(string hierarchyId) {
			if(string.IsNullOrEmpty(hierarchyId)) return false;
			if(_hierarchies.TryGetValue(hierarchyId, out var hierarchy)) return hierarchy != null;
			return GetHierarchyDefinition(hierarchyId) != null;
		}

		public bool TryGetHierarchy(string hierarchyId, out ICoreHierarchy hierarchy) {
			hierarchy = null;

			if(string.IsNullOrEmpty(hierarchyId)) return false;
			if(_hierarchies.TryGetValue(hierarchyId, out var existingHierarchy)) {
				hierarchy = existingHierarchy;
				return hierarchy != null;
			}

			var hierarchyDefinition = GetHierarchyDefinition(hierarchyId);
			if(hierarchyDefinition == null) {
				hierarchy = null;
				// Remembers the miss, so the next call for this id returns false straight from the
				// cache.
				_hierarchies[hierarchyId] = null;
				return false;
			}

			hierarchy = CreateHierarchy(hierarchyDefinition);
			return true;
		}

		public bool TryGetHierarchy(ObjectType parentObjectType, [NotNull] ICoreLinkDefinition linkDefinitionToParent, out ICoreHierarchy hierarchy) {
			if(linkDefinitionToParent == null) {
				hierarchy = null;
				return false;
			}

			// The cache is keyed by the definition's id, so it can only be checked after the
			// definition has been resolved from the parent side.
			var hierarchyDefinition = _hierarchyDefinitionRepository.GetHierarchyDefinition(CoreDataObject.ObjectType, parentObjectType, linkDefinitionToParent);
			if(hierarchyDefinition == null) {
				hierarchy = null;
				return false;
			}

			if(_hierarchies.TryGetValue(hierarchyDefinition.Id, out var existingHierarchy)) {
				hierarchy = existingHierarchy;
				return hierarchy != null;
			}

			hierarchy = CreateHierarchy(hierarchyDefinition);
			return true;
		}

		[CanBeNull]
		private ICoreInternalHierarchyDefinition GetHierarchyDefinition([NotNull] string hierarchyId) => _hierarchyDefinitionRepository.GetHierarchyDefinition(CoreDataObject.ObjectType, hierarchyId);

		[NotNull]
		private CoreHierarchy CreateHierarchy([NotNull] ICoreInternalHierarchyDefinition hierarchyDefinition) {
			var hierarchy = new CoreHierarchy(_backend, _objectTypeDefinitionRepository, _serverFeatureSet, _backendLinkHandler, _linkHandler, _hierarchyDefinitionRepository, CoreDataObject, hierarchyDefinition);
			// Storing under the definition's id lets both lookup overloads share one instance: a
			// hierarchy created by id is returned later when the same definition is reached
			// through its parent link.
			_hierarchies[hierarchyDefinition.Id] = hierarchy;
			return hierarchy;
		}
	}
}
