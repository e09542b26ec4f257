/*
 * Builds hierarchy definitions per object type and hierarchy id and caches them per session. A
 * lookup checks a two-level cache keyed by object type name and then id; on a miss it builds the
 * definition and stores the result. A hardcoded description from the backend link handler takes
 * precedence over the object type definition's link hierarchy descriptions. Each parent resolves
 * to a parent object type plus matching direct and transitive attributed link definitions; the
 * first parent must resolve, and a later failure truncates the list.
 */
using System;
using System.Linq;
using VelreRa.Collection;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.Linking;
using LorleRix.Backend.Services.Linking;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Hierarchy.Definition
{
	internal class CoreHierarchyDefinitionRepository : ICoreHierarchyDefinitionRepository
	{
		private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
		private readonly IBackendLinkHandler _backendLinkHandler;
		private readonly ICoreLinkDefinitionRepository _coreLinkDefinitionRepository;

		//Can't use a composite key here because null is a valid key for object type (for direct parents etc)
		private readonly SessionAwareTwoLevelKeyDictionary<ObjectTypeName, string, ICoreInternalHierarchyDefinition> _definitionCache;

		public CoreHierarchyDefinitionRepository(
			IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
			IBackendLinkHandler backendLinkHandler,
			ICoreLinkDefinitionRepository coreLinkDefinitionRepository,
			ISessionAwareCacheManager sessionAwareCacheManager)
		{
			_objectTypeDefinitionRepository = objectTypeDefinitionRepository;
			_backendLinkHandler = backendLinkHandler;
			_coreLinkDefinitionRepository = coreLinkDefinitionRepository;
			// The string comparer belongs to the hierarchy id key, so ids that differ only in case
			// share one cache entry.
			_definitionCache = new SessionAwareTwoLevelKeyDictionary<ObjectTypeName, string, ICoreInternalHierarchyDefinition>(sessionAwareCacheManager, null, StringComparer.OrdinalIgnoreCase);
		}

		public ICoreInternalHierarchyDefinition GetHierarchyDefinition(ObjectType objectType, string hierarchyId)
		{
			ICoreInternalHierarchyDefinition hierarchyDefinition;
			// On a miss, Set is called with whatever creation returned, including null.
			if (!_definitionCache.TryGetValue(objectType.Name, hierarchyId, out hierarchyDefinition))
			{
				hierarchyDefinition = CreateHierarchyDefinition(objectType, hierarchyId);

				_definitionCache.Set(objectType.Name, hierarchyId, hierarchyDefinition);
			}
			return hierarchyDefinition;
		}

		/// <summary>
		/// Finds the hierarchy a given link to a parent belongs to, and only attributed links
		/// qualify. If the source type has a hardcoded description whose direct-parent attribute
		/// for this parent type equals the link's attribute, ignoring case, that description's
		/// hierarchy is used. Otherwise the link attribute itself serves as the hierarchy id,
		/// matching how non-hardcoded descriptions use their Id as the direct parent link
		/// attribute.
		/// </summary>
		public ICoreInternalHierarchyDefinition GetHierarchyDefinition(ObjectType objectType, ObjectType parentObjectType, ICoreLinkDefinition linkDefinitionToParent)
		{
			var attributedLinkDefinition = linkDefinitionToParent as ICoreAttributedLinkDefinition;
			if (attributedLinkDefinition == null)
			{
				return null;
			}

			var hardcodedHierarchyDescription = _backendLinkHandler.GetHardcodedHierarchyDescription(objectType.Name);
			string directLinkAttribute;
			if (hardcodedHierarchyDescription != null &&
				hardcodedHierarchyDescription.TryGetDirectParentLinkAttribute(parentObjectType.Name, out directLinkAttribute) &&
				directLinkAttribute.Equals(attributedLinkDefinition.Attribute, StringComparison.OrdinalIgnoreCase))
			{
				return GetHierarchyDefinition(objectType, hardcodedHierarchyDescription.Id);
			}

			var backendHierarchyDefinition = GetHierarchyDefinition(objectType, attributedLinkDefinition.Attribute);

			// A definition found by attribute is dropped unless one of its parents has the
			// requested type; for example, a hierarchy whose only parent type is A is not returned
			// for a link to type B.
			if (backendHierarchyDefinition != null && !backendHierarchyDefinition.Parents.Any(parentDefinition => parentDefinition.ObjectType.Equals(parentObjectType)))
			{
				backendHierarchyDefinition = null;
			}

			return backendHierarchyDefinition;
		}

		private ICoreInternalHierarchyDefinition CreateHierarchyDefinition(ObjectType objectType, string hierarchyId)
		{
			// Once a hardcoded description exists, the object type definition is never consulted,
			// so a hierarchyId that differs from the hardcoded id yields null.
			var hardcodedHierarchyDescription = _backendLinkHandler.GetHardcodedHierarchyDescription(objectType.Name);
			if (hardcodedHierarchyDescription != null)
			{
				return CreateHierarchyDefinitionFromHardcodedDescription(objectType, hierarchyId, hardcodedHierarchyDescription);
			}

			IObjectTypeDefinition objectTypeDefinition;
			if (!_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(objectType, out objectTypeDefinition))
			{
				return null;
			}

			return CreateHierarchyDefinitionFromObjectTypeDefinition(objectTypeDefinition, hierarchyId);
		}

		private ICoreInternalHierarchyDefinition CreateHierarchyDefinitionFromHardcodedDescription(ObjectType sourceObjectType, string hierarchyId, HardcodedHierarchyDescription hardcodedHierarchyDescription)
		{
			if (!string.Equals(hardcodedHierarchyDescription.Id, hierarchyId, StringComparison.OrdinalIgnoreCase))
			{
				return null;
			}

			var parentDefinitions = CreateParentDefinitions(sourceObjectType, hardcodedHierarchyDescription);
			if (parentDefinitions == null)
			{
				return null;
			}

			// The field-based parent is optional. It is null when the description has none or its
			// parent type cannot be resolved, and the hierarchy is still returned.
			var fieldParentDefinition = CreateGuidFieldParentDefinition(hardcodedHierarchyDescription.GuidFieldParentDescription);


			return new CoreHierarchyDefinition(hardcodedHierarchyDescription.Id, sourceObjectType, parentDefinitions, fieldParentDefinition);
		}

		private ICoreInternalHierarchyDefinition CreateHierarchyDefinitionFromObjectTypeDefinition(IObjectTypeDefinition objectTypeDefinition, string hierarchyId)
		{
			// Null-conditional access yields null when the definition or its descriptions are
			// missing; among matching descriptions, the first whose id equals hierarchyId,
			// ignoring case, wins.
			var linkHierarchyDefinition = objectTypeDefinition?.LinkHierarchyDescriptions?.FirstOrDefault(description => string.Equals(description.Id, hierarchyId, StringComparison.OrdinalIgnoreCase));
			if (linkHierarchyDefinition == null)
			{
				return null;
			}

			var parentDefinitions = CreateParentDefinitions(objectTypeDefinition.ObjectType, linkHierarchyDefinition);
			if (parentDefinitions == null)
			{
				return null;
			}
			
			// Definitions built from object type definitions never carry a field-based parent.
			return new CoreHierarchyDefinition(linkHierarchyDefinition.Id, objectTypeDefinition.ObjectType, parentDefinitions, null);
		}

		private ICoreHierarchicalParentDefinition[] CreateParentDefinitions(ObjectType sourceObjectType, LinkHierarchyDescription linkHierarchyDescription)
		{
			var parentObjectTypeNamesString = linkHierarchyDescription.ParentObjectTypeNames;
			// An empty parent list yields null, and both callers then return null for the whole
			// hierarchy.
			if(parentObjectTypeNamesString.Length == 0)
			{
				return null;
			}
			// Parents resolve in listed order. With names [A, B, C]: if A fails the result is
			// null, if C fails only [A, B] is returned, and if B fails only [A] is returned, even
			// when C could resolve.
			var resultArray = new ICoreHierarchicalParentDefinition[parentObjectTypeNamesString.Length];
			for (var i = 0; i < parentObjectTypeNamesString.Length; i++)
			{
				var hierarchyParentObjectTypeName = parentObjectTypeNamesString[i];

				var linkedParentDefinition = CreateLinkedParentDefinition(sourceObjectType, hierarchyParentObjectTypeName, linkHierarchyDescription);
				if (linkedParentDefinition == null)
				{
					if (i == 0)
					{
						return null;
					}
					//If not being able to resolve all parents then return the once that could be resolved
					//( e.g if coupling is missing and an object has a both a direct link (account) to a parent and a coupling
					//to a resource then return the account)
					return resultArray.Take(i).ToArray();
				}

				resultArray[i] = linkedParentDefinition;
			}
			return resultArray;
		}

		private ICoreHierarchicalLinkBasedParentDefinition CreateLinkedParentDefinition(ObjectType sourceObjectType, ObjectTypeName parentObjectTypeName, LinkHierarchyDescription linkHierarchyDescription)
		{
			string directParentLinkAttribute;

			//Because the framework must support older servers that doesn't provide direct parent (account, resource etc.) links,
			//some link descriptions should be hardcoded
			var hardcodedHierarchyDescription = linkHierarchyDescription as HardcodedHierarchyDescription;
			if (hardcodedHierarchyDescription != null)
			{
				if (!hardcodedHierarchyDescription.TryGetDirectParentLinkAttribute(parentObjectTypeName, out directParentLinkAttribute))
				{
					return null;
				}
			}
			else
			{
				// A non-hardcoded description uses its own id as the direct parent link attribute
				// for every parent type it lists.
				directParentLinkAttribute = linkHierarchyDescription.Id;
			}

			var transitiveParentLinkAttribute = linkHierarchyDescription.TransitiveParentLinkAttribute;
			// Both attributes are required. An empty transitive attribute therefore makes every
			// parent fail, and the first failing parent makes the whole hierarchy null.
			if (string.IsNullOrEmpty(directParentLinkAttribute) || string.IsNullOrEmpty(transitiveParentLinkAttribute))
			{
				return null;
			}

			ObjectType parentObjectType;

			ICoreAttributedLinkDefinition directLinkDefinition;
			ICoreAttributedLinkDefinition transitiveLinkDefinition;
			// The parent type must be known to the repository, and both attributes must match
			// links between the source and parent types; any miss returns null.
			if (!_objectTypeDefinitionRepository.TryGetObjectType(parentObjectTypeName, out parentObjectType)
				|| !TryGetParentLinkDefinition(sourceObjectType, parentObjectType, directParentLinkAttribute, out directLinkDefinition)
				|| !TryGetParentLinkDefinition(sourceObjectType, parentObjectType, transitiveParentLinkAttribute, out transitiveLinkDefinition))
			{
				return null;
			}

			// A parent is mandatory only when RequiredParents lists it; a missing list counts as
			// not mandatory.
			var hierarchyIsMandatory = linkHierarchyDescription.RequiredParents?.Contains(parentObjectTypeName) ?? false;

			return new CoreHierarchicalLinkBasedParentDefinition(parentObjectType, hierarchyIsMandatory, directLinkDefinition, transitiveLinkDefinition);
		}

		private ICoreHierarchicalFieldBasedParentDefinition CreateGuidFieldParentDefinition(HardcodedHierarchyDescription.HardcodedGuidFieldParentDescription guidFieldParentDescription)
		{
			ObjectType parentObjectType;
			// The field-based parent is dropped when its parent object type name cannot be
			// resolved to a known type.
			if (guidFieldParentDescription == null || !_objectTypeDefinitionRepository.TryGetObjectType(guidFieldParentDescription.ParentObjectTypeName, out parentObjectType))
			{
				return null;
			}

			return new CoreHierarchicalFieldBasedParentDefinition(parentObjectType, guidFieldParentDescription.GuidFieldName);
		}

		/// <summary>
		/// Finds a link definition that connects two object types and has an expexted linkattribute
		/// </summary>
		/// <param name="sourceObjectType"></param>
		/// <param name="parentObjectType"></param>
		/// <param name="linkAttribute"></param>
		/// <param name="linkDefinition"></param>
		/// <returns></returns>
		private bool TryGetParentLinkDefinition(ObjectType sourceObjectType, ObjectType parentObjectType, string linkAttribute, out ICoreAttributedLinkDefinition linkDefinition)
		{
			// Takes the first attributed link between the two types whose attribute matches,
			// ignoring case, and whose direction counts as pointing to the parent.
			linkDefinition = _coreLinkDefinitionRepository.GetAttributedLinkDefinitions(sourceObjectType, parentObjectType)
				.FirstOrDefault(definition =>
					string.Equals(definition.Attribute, linkAttribute, StringComparison.OrdinalIgnoreCase) &&
					IsCorrectDirectedParentLinkDefinition(definition, sourceObjectType, parentObjectType));

			return linkDefinition != null;
		}

		/// <summary>
		/// Direction matters only for links from a type to itself. For those, a link unbounded at
		/// both ends qualifies only when its target role is "parent". Any other self link qualifies
		/// only when its target end is not unbounded.
		/// </summary>
		private bool IsCorrectDirectedParentLinkDefinition(
			ICoreInternalAttributedLinkDefinition parentLinkDefinition,
			ObjectType sourceObjectType,
			ObjectType parentObjectType)
		{
			//if a link is bidirectional then support links in both directions
			if (sourceObjectType.Name != parentObjectType.Name)
			{
				return true;
			}

			//multidlinks are reversed (fraktur-fakturarad (ersättare-ersatt)) until server fixes it
			if (parentLinkDefinition.SourceUnbounded && parentLinkDefinition.TargetUnbounded)
			{
				// The role comparison ignores case, so "Parent" and "PARENT" also match.
				return string.Equals(parentLinkDefinition.TargetRole, "parent", StringComparison.OrdinalIgnoreCase);
			}
			//The couplings are reversed for admissions
			return !parentLinkDefinition.TargetUnbounded;
		}
	}
}
