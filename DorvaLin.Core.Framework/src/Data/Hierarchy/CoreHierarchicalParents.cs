/*
 * Keeps the chain of hierarchical parents for one source object under one hierarchy definition,
 * with the direct parent stored last. InitializeAsync loads that chain from the backend link
 * hierarchy. ChangeParentAsync checks a new direct parent, loads that parent's own chain, appends
 * the parent and matches the combined list against the definition's parent slots. If that fails it
 * drops leading entries and tries again. Every write to the stored list takes a lock on it, and
 * AsMutable and AsReadOnly return separate copies that share the same services.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using VelreRa.Logging;

using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.Hierarchy.Definition;

using LorleRix.Backend;
using LorleRix.Backend.Server.Feature;
using LorleRix.Backend.Services.Linking;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Hierarchy
{
	internal class CoreHierarchicalParents : ICoreHierarchicalParents, IReadOnlyList<ICoreHierarchicalParent>, ICoreMutableHierarchicalParents
	{
		private static readonly ILogger Logger = LogManager.Get<CoreHierarchicalParents>();

		/// <summary>
		/// Holds the matched parents in definition order. SetCoreParents and RemoveParent lock on
		/// this list, while Count, the indexer and the enumerator read it without the lock.
		/// </summary>
		private readonly List<CoreHierarchicalParent> _coreParents = new List<CoreHierarchicalParent>();
		private readonly IBackend _backend;
		private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
		private readonly IServerFeatureSet _serverFeatureSet;
		private readonly IBackendLinkHandler _backendLinkHandler;
		private readonly ICoreHierarchyDefinitionRepository _hierarchyDefinitionRepository;
		private readonly ICoreInternalHierarchyDefinition _hierarchyDefinition;
		private readonly GUID _sourceGuid;

		public CoreHierarchicalParents(IBackend backend, IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IServerFeatureSet serverFeatureSet,
			IBackendLinkHandler backendLinkHandler, ICoreHierarchyDefinitionRepository hierarchyDefinitionRepository, ICoreInternalHierarchyDefinition hierarchyDefinition, GUID sourceGuid)
		{
			_backend = backend;
			_objectTypeDefinitionRepository = objectTypeDefinitionRepository;
			_serverFeatureSet = serverFeatureSet;
			_backendLinkHandler = backendLinkHandler;
			_hierarchyDefinitionRepository = hierarchyDefinitionRepository;
			_hierarchyDefinition = hierarchyDefinition;
			_sourceGuid = sourceGuid;
		}

		/// <summary>
		/// If the loaded chain cannot be matched, or nothing is loaded, the list is left empty
		/// instead of failing.
		/// </summary>
		internal async Task InitializeAsync()
		{
			var parents = await LoadHierarchicalParentsAsync(_hierarchyDefinition.SourceObjectType.Name, _sourceGuid);

			if (!TrySetAllParents(parents))
				SetCoreParents(Array.Empty<CoreHierarchicalParent>());
		}

		public async Task ChangeParentAsync(ICoreDataObject parentCoreDataObject)
		{
			// Validation runs before any backend call, so an unsuitable type or a null GUID throws
			// without loading anything.
			EnsureFittingParent(parentCoreDataObject.ObjectType, parentCoreDataObject.GGUID);

			var parents = await CreateParentsAsync(parentCoreDataObject);

			SetParents(parents);
		}

		public async Task ChangeParentAsync(ObjectType parentObjectType, GUID parentGuid, ParentSummary parentSummary = null)
		{
			EnsureFittingParent(parentObjectType, parentGuid);

			var parents = await CreateParentsAsync(parentObjectType, parentGuid, parentSummary);

			SetParents(parents);
		}

		/// <summary>
		/// The type must equal one of the definition's parent slot types. Which slot it ends up in
		/// is settled later, during matching.
		/// </summary>
		private void EnsureFittingParent(ObjectType parentObjectType, GUID parentGuid)
		{
			if (!_hierarchyDefinition.Parents.Any(parentDefinition => parentDefinition.ObjectType.Equals(parentObjectType)))
				throw new InvalidHierarchyModificationException("Specified parent object type is not valid.");

			if (parentGuid == null)
				throw new InvalidHierarchyModificationException("Specified parent data object is not valid.");
		}

		private async Task<IReadOnlyList<HierarchicalLinkParent>> CreateParentsAsync(ICoreDataObject parentCoreDataObject)
		{
			var parentSummary = _backendLinkHandler.GenerateParentSummary(parentCoreDataObject.WrappedDataObject);

			var parent = new HierarchicalLinkParent(parentCoreDataObject.ObjectTypeName, parentCoreDataObject.GGUID, parentSummary.Caption, parentSummary.Description);

			return await LoadParentsAndCombineAsync(parentCoreDataObject.ObjectType, parent);
		}

		private async Task<IReadOnlyList<HierarchicalLinkParent>> CreateParentsAsync(ObjectType parentObjectType, GUID parentGuid, ParentSummary parentSummary)
		{
			var parent = new HierarchicalLinkParent(parentObjectType.Name, parentGuid, null, null);

			// A caller-supplied summary avoids a backend fetch; otherwise GenerateSummaryAsync
			// loads the object, or falls back to a placeholder caption.
			if (parentSummary is null)
				parentSummary = await GenerateSummaryAsync(parent);

			parent.Caption = parentSummary.Caption;
			parent.Description = parentSummary.Description;

			return await LoadParentsAndCombineAsync(parentObjectType, parent);
		}

		private async Task<IReadOnlyList<HierarchicalLinkParent>> LoadParentsAndCombineAsync(ObjectType parentObjectType, HierarchicalLinkParent parent)
		{
			var previousParents = await LoadHierarchicalParentsAsync(parent.ObjectTypeName, parent.Guid);

			// The new parent's chain ends with its own parent. If that last entry is a field-based
			// parent, it is replaced by the new parent instead of kept. For example, chain [A, F]
			// with F field-based and new parent P gives [A, P], not [A, F, P].
			if (previousParents.Any() && HierarchyDefinition.IsFieldBasedParent(_hierarchyDefinitionRepository, parentObjectType,
				_hierarchyDefinition.Id, parentLinkParent: previousParents.Last(), objectTypeName: parent.ObjectTypeName))
				return new List<HierarchicalLinkParent>(previousParents.Take(previousParents.Length - 1)) { parent };

			return new List<HierarchicalLinkParent>(previousParents) { parent };
		}

		public void RemoveParent(ICoreHierarchicalParent parentToRemove)
		{
			lock (_coreParents)
			{
				// Entries match by the same definition instance and an equal GUID, so an equal but
				// separate definition object is not found.
				int index = _coreParents.FindIndex(parent => ReferenceEquals(parent.Definition, parentToRemove.Definition) && parent.Guid == parentToRemove.Guid);

				if (index < 0)
					throw new InvalidHierarchyModificationException("Specified parent was not found.");

				// Removing a parent also drops every entry after it. For example, [A, B, C] with B
				// removed leaves [A].
				_coreParents.RemoveRange(index, _coreParents.Count - index);
			}
		}

		private void SetParents(IReadOnlyList<HierarchicalLinkParent> parents)
		{
			if (!TrySetParents(parents))
				throw new InvalidHierarchyModificationException("Failed changing parent data object.");
		}

		/// <summary>
		/// Tries the full list first, then removes the first entry after each failure. For example,
		/// [X, A, P] tries [X, A, P], then [A, P], then [P]. It returns false once the list is
		/// empty.
		/// </summary>
		private bool TrySetParents(IReadOnlyList<HierarchicalLinkParent> parents)
		{
			var matchingParents = new List<HierarchicalLinkParent>(parents);

			while (matchingParents.Any())
			{
				if (TrySetAllParents(matchingParents))
					return true;

				matchingParents.RemoveAt(0);
			}

			return false;
		}

		private bool TrySetAllParents(IReadOnlyList<HierarchicalLinkParent> parents)
		{
			var matchingParents = new List<HierarchicalLinkParent>(parents);
			var coreParents = new List<CoreHierarchicalParent>();

			// Walks the definition slots in order and takes the next link parent only when its
			// type name equals the slot's type. Slots without a match are skipped, so optional
			// levels are allowed, but the order of link parents is never changed.
			foreach (ICoreHierarchicalParentDefinition parentDefinition in _hierarchyDefinition.Parents)
			{
				if (!matchingParents.Any())
					break;

				HierarchicalLinkParent parent = matchingParents.First();

				if (parent.ObjectTypeName.Equals(parentDefinition.ObjectType.Name))
				{
					coreParents.Add(CreateCoreParent(parentDefinition, parent));

					matchingParents.RemoveAt(0);
				}
			}

			// One leftover entry is still accepted when it is the definition's field-based parent.
			// That entry is not stored as a core parent.
			bool isFieldBasedParent = matchingParents.Count == 1 && !(_hierarchyDefinition.FieldBasedParent is null)
				&& _hierarchyDefinition.FieldBasedParent.ObjectType.Name.Equals(matchingParents[0].ObjectTypeName);
			// At least one parent must be matched. An empty match never overwrites the stored
			// list, so InitializeAsync must clear it itself.
			if ((!matchingParents.Any() || isFieldBasedParent) && coreParents.Any())
			{
				SetCoreParents(coreParents);

				return true;
			}

			return false;
		}

		private CoreHierarchicalParent CreateCoreParent(ICoreHierarchicalParentDefinition parentDefinition, HierarchicalLinkParent hierarchicalLinkParent)
		{
			var caption = hierarchicalLinkParent.Caption;
			// The definition's singular display name is used only when the link supplies no
			// caption and the type definition is found.
			if (string.IsNullOrEmpty(caption) && _objectTypeDefinitionRepository.TryGetObjectTypeDefinition(parentDefinition.ObjectType, out IObjectTypeDefinition objectTypeDefinition))
				caption = objectTypeDefinition.DisplayNameSingular;

			return new CoreHierarchicalParent(parentDefinition, hierarchicalLinkParent.Guid, caption, hierarchicalLinkParent.Description);
		}

		private void SetCoreParents(IEnumerable<CoreHierarchicalParent> parents)
		{
			lock (_coreParents)
			{
				_coreParents.Clear();
				_coreParents.AddRange(parents);
			}
		}

		private async Task<HierarchicalLinkParent[]> LoadHierarchicalParentsAsync(ObjectTypeName objectTypeName, GUID gguid)
		{
			// A null GUID, or a server without link-hierarchy loading, gives an empty chain
			// without calling the backend.
			if ((gguid == null) || (!_serverFeatureSet.LinkHierarchyLoading.IsAvailable))
				return Array.Empty<HierarchicalLinkParent>();

			try
			{
				var parentsList = await _backend.GetLinkHierarchy(objectTypeName, gguid, _hierarchyDefinition.Id);

				return parentsList.ToArray();
			}
			catch (BackendException exception)
			{
				Logger.Error("Failed loading hierarchical link parents.", exception);

				return Array.Empty<HierarchicalLinkParent>();
			}
		}

		private async Task<ParentSummary> GenerateSummaryAsync(HierarchicalLinkParent parent)
		{
			try
			{
				IDataObject dataObject = await _backend.GetDataObject(parent.ObjectTypeName, parent.Guid);

				return _backendLinkHandler.GenerateParentSummary(dataObject);
			}
			catch (BackendException exception)
			{
				Logger.Error("Failed loading data object.", exception);

				string objectTypeDisplayName = null;

				if (_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(parent.ObjectTypeName, out IObjectTypeDefinition objectTypeDefinition))
					objectTypeDisplayName = objectTypeDefinition.DisplayNameSingular;

				// Falls back to the lower-cased type name when no display name exists. The caption
				// is shown in parentheses with an empty description.
				if (string.IsNullOrEmpty(objectTypeDisplayName))
					objectTypeDisplayName = parent.ObjectTypeName.ToString().ToLowerInvariant();

				return new ParentSummary("(" + objectTypeDisplayName + ")", string.Empty);
			}
		}

		private CoreHierarchicalParents Clone()
		{
			var clone = new CoreHierarchicalParents(_backend, _objectTypeDefinitionRepository, _serverFeatureSet, _backendLinkHandler, _hierarchyDefinitionRepository, _hierarchyDefinition, _sourceGuid);
			// The clone gets its own list filled from the current entries, so later changes to
			// either instance do not change the other's list.
			clone.SetCoreParents(_coreParents);

			return clone;
		}

		public ICoreMutableHierarchicalParents AsMutable() => Clone();

		public ICoreHierarchicalParents AsReadOnly() => Clone();

		#region IReadOnlyList
		public int Count => _coreParents.Count;

		public IEnumerator<ICoreHierarchicalParent> GetEnumerator() => _coreParents.GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

		public ICoreHierarchicalParent this[int index] => _coreParents[index];

		#endregion
	}
}
