/*
 * Builds link definitions between object types and caches each result in session-aware caches
 * keyed by type names, or by type and field name. Attributed links come from the source type's
 * link descriptions, joined with one synthesized link when the backend's hardcoded hierarchy lists
 * the target as a parent type. The primary link is chosen from those same attributed definitions,
 * using the hierarchy's direct-parent attribute. Both attributed paths share a per-source-type
 * index of link fields grouped by target type and attribute. The general link is built once on
 * first access, and GUID-field links are created per field that has a GUID field but no link
 * attribute.
 */
using VelreRa.Collection;
using System;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.Backend.Server.Feature;
using LorleRix.Backend.Services.Linking;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Description;

namespace DorvaLin.Core.Framework.Data.Linking
{
	internal class CoreLinkDefinitionRepository : ICoreLinkDefinitionRepository
	{
		private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
		private readonly IBackendLinkHandler _backendLinkHandler;
		private readonly IServerFeatureSet _serverFeatureSet;

		private readonly SessionAwareLazy<ICoreInternalAttributedLinkDefinition> _generalLinkDefinitionCache;
		/// <summary>
		/// Attributed definitions per (source, target) type-name pair; an empty array is stored
		/// when the source type has no definition, so that lookup is not repeated.
		/// </summary>
		private readonly SessionAwareTwoLevelKeyDictionary<ObjectTypeName, ObjectTypeName, ICoreInternalAttributedLinkDefinition[]> _attributedLinkDefinitionCache;
		private readonly SessionAwareTwoLevelKeyDictionary<ObjectTypeName, ObjectTypeName, ICoreInternalAttributedLinkDefinition> _primaryLinkDefinitionCache;
		/// <summary>
		/// Keyed by source type name and link field name, not by the field definition instance.
		/// </summary>
		private readonly SessionAwareTwoLevelKeyDictionary<ObjectTypeName, FieldName, ICoreInternalLinkDefinition> _guidFieldLinkDefinitionCache;
		/// <summary>
		/// Per source type name, its link fields grouped by target type name and link attribute;
		/// built once by CollectFieldDefinitionsForAttributedLinks and reused for every target and
		/// attribute.
		/// </summary>
		private readonly SessionAwareKeyValueCache<ObjectTypeName, TwoLevelKeyedSet<ObjectTypeName, string, IFieldDefinition>> _linkFieldDefinitionByAttributeCache;

		public CoreLinkDefinitionRepository(IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IBackendLinkHandler backendLinkHandler, IServerFeatureSet serverFeatureSet, ISessionAwareCacheManager sessionAwareCacheManager)
		{
			_objectTypeDefinitionRepository = objectTypeDefinitionRepository;
			_backendLinkHandler = backendLinkHandler;
			_serverFeatureSet = serverFeatureSet;
			// The factory delegate runs only when GeneralLinkDefinition is first read, not here in
			// the constructor.
			_generalLinkDefinitionCache = new SessionAwareLazy<ICoreInternalAttributedLinkDefinition>(sessionAwareCacheManager, CreateGeneralLinkDefinition);
			_attributedLinkDefinitionCache = new SessionAwareTwoLevelKeyDictionary<ObjectTypeName, ObjectTypeName, ICoreInternalAttributedLinkDefinition[]>(sessionAwareCacheManager);
			_primaryLinkDefinitionCache = new SessionAwareTwoLevelKeyDictionary<ObjectTypeName, ObjectTypeName, ICoreInternalAttributedLinkDefinition>(sessionAwareCacheManager);
			_guidFieldLinkDefinitionCache = new SessionAwareTwoLevelKeyDictionary<ObjectTypeName, FieldName, ICoreInternalLinkDefinition>(sessionAwareCacheManager);
			_linkFieldDefinitionByAttributeCache = new SessionAwareKeyValueCache<ObjectTypeName, TwoLevelKeyedSet<ObjectTypeName, string, IFieldDefinition>>(sessionAwareCacheManager);
		}

		public ICoreInternalAttributedLinkDefinition GeneralLinkDefinition
		{
			get { return _generalLinkDefinitionCache.Value; }
		}

		private ICoreInternalAttributedLinkDefinition CreateGeneralLinkDefinition()
		{
			return new CoreGeneralLinkDefinition(_backendLinkHandler.GeneralLinkAttribute);
		}

		public IEnumerable<ICoreInternalAttributedLinkDefinition> GetAttributedLinkDefinitions(ObjectType sourceObjectType, ObjectType targetObjectType)
		{
			// Null inputs return an empty sequence without touching the cache.
			if (sourceObjectType == null || targetObjectType == null)
			{
				return Enumerable.Empty<ICoreInternalAttributedLinkDefinition>();
			}

			ICoreInternalAttributedLinkDefinition[] linkDefinitions;
			if (_attributedLinkDefinitionCache.TryGetValue(sourceObjectType.Name, targetObjectType.Name, out linkDefinitions))
			{
				return linkDefinitions;
			}

			IObjectTypeDefinition sourceObjectTypeDefinition;
			if (_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(sourceObjectType, out sourceObjectTypeDefinition))
			{
				// ToArray materializes both lazy iterators once, so the cached array holds fixed
				// instances instead of re-running creation on each enumeration; Union drops
				// entries that compare equal under the definitions' own equality.
				linkDefinitions = CreateLinkDefinitionsFromDescriptions(sourceObjectTypeDefinition, targetObjectType)
					.Union(CreateLinkDefinitionsForHardcodedTransitiveParentLinks(sourceObjectTypeDefinition, targetObjectType)).ToArray();
			}
			else
			{
				linkDefinitions = new ICoreInternalAttributedLinkDefinition[0];
			}

			_attributedLinkDefinitionCache.Set(sourceObjectType.Name, targetObjectType.Name, linkDefinitions);
			return linkDefinitions;
		}

		private IEnumerable<ICoreInternalAttributedLinkDefinition> CreateLinkDefinitionsFromDescriptions(IObjectTypeDefinition sourceObjectTypeDefinition, ObjectType targetObjectType)
		{
			// Marks self-links, for which CreateLinkDefinitions also emits a reverse-direction
			// definition.
			bool sameObjectType = sourceObjectTypeDefinition.ObjectType.Name == targetObjectType.Name;

			return GetLinkDescriptions(sourceObjectTypeDefinition, targetObjectType)
				.SelectMany(linkDescription => CreateLinkDefinitions(sourceObjectTypeDefinition, targetObjectType, linkDescription, sameObjectType));
		}

		private IEnumerable<ICoreInternalAttributedLinkDefinition> CreateLinkDefinitionsForHardcodedTransitiveParentLinks(IObjectTypeDefinition sourceObjectTypeDefinition, ObjectType targetObjectType)
		{
			HardcodedHierarchyDescription sourceHierarchyDesc = _backendLinkHandler.GetHardcodedHierarchyDescription(sourceObjectTypeDefinition.ObjectType.Name);

			// Yields nothing unless the source type has a hardcoded hierarchy whose parent types
			// include the target type.
			if (sourceHierarchyDesc == null || !sourceHierarchyDesc.ParentObjectTypeNames.Contains(targetObjectType.Name))
			{
				yield break;
			}

			// Synthesized description with the left side unbounded, the right side bounded and a
			// bidirectional direction; it gets an empty role, a fixed LeftToRight direction and no
			// table reversal.
			var linkDescription = new LinkDescription()
			{
				LinkAttribute = sourceHierarchyDesc.TransitiveParentLinkAttribute,
				CardinalityLeftUnbounded = true,
				CardinalityRightUnbounded = false,
				LinkDirection = "BIDIRECTIONAL"
			};

			var linkRole = new LinkRoleDescription();
			var linkFields = GetFieldDefinitionsForAttribute(sourceObjectTypeDefinition, targetObjectType.Name, linkDescription.LinkAttribute);

			yield return new CoreAttributedLinkDefinition(linkDescription, linkRole, LinkDescriptionDirection.LeftToRight, linkFields,
				sourceObjectTypeDefinition.ObjectType, targetObjectType, false);
		}

		private IEnumerable<LinkDescription> GetLinkDescriptions(IObjectTypeDefinition sourceObjectTypeDefinition, ObjectType targetObjectType)
		{
			// A null definition or missing descriptions give null here, which falls back to an
			// empty sequence.
			var linkDescriptions = sourceObjectTypeDefinition?.LinkDescriptions?[targetObjectType.Name];
			return linkDescriptions ?? Enumerable.Empty<LinkDescription>();
		}

		private IEnumerable<ICoreInternalAttributedLinkDefinition> CreateLinkDefinitions(IObjectTypeDefinition sourceObjectTypeDefinition, ObjectType targetObjectType, LinkDescription linkDescription, bool sameObjectType)
		{
			var linkDescriptionDirection = _backendLinkHandler.ResolveEffectiveLinkDescriptionDirection(linkDescription, sourceObjectTypeDefinition.ObjectType.Name, targetObjectType.Name);

			IReadOnlyCollection<LinkRoleDescription> linkRoles = linkDescription.Roles;

			// With no roles, nothing is produced when the MultipleLinkRoles feature is available;
			// otherwise one empty role stands in, so exactly one definition is produced.
			if (linkRoles == null || !linkRoles.Any())
			{
				if (_serverFeatureSet.MultipleLinkRoles.IsAvailable)
				{
					yield break;
				}

				linkRoles = new[] { new LinkRoleDescription() };
			}

			foreach (var linkRole in linkRoles)
			{
				// With MultipleLinkRoles available, roles that name neither a left nor a right
				// role produce no definition.
				if (linkRole.LeftRole == null && linkRole.RightRole == null && _serverFeatureSet.MultipleLinkRoles.IsAvailable)
				{
					continue;
				}

				// True only for a bidirectional link between two different types, when the handler
				// has no ordering of its own and the comparer sorts the source name after the
				// target name. So of the two definitions for the types A and B, at most one, the
				// side whose name sorts later, gets true.
				var reverseTablesForBidirectionalLinks = linkDescriptionDirection == LinkDescriptionDirection.Bidirectional && !sameObjectType
					&& !_backendLinkHandler.LinkDescriptionContainsEffectiveOrderingForBidirectionalLinks && _backendLinkHandler.LinkTableNameComparer.Compare(sourceObjectTypeDefinition.ObjectType.Name, targetObjectType.Name) > 0;

				// Same inputs on every iteration; the index behind this lookup is cached per
				// source type.
				var linkFields = GetFieldDefinitionsForAttribute(sourceObjectTypeDefinition, targetObjectType.Name, linkDescription.LinkAttribute);
				yield return new CoreAttributedLinkDefinition(linkDescription, linkRole, linkDescriptionDirection, linkFields, sourceObjectTypeDefinition.ObjectType, targetObjectType, reverseTablesForBidirectionalLinks);

				// For a bidirectional self-link, a second RightToLeft definition is added.
				// sameObjectType forces the flag above to false, so this one passes true.
				if (sameObjectType && linkDescriptionDirection == LinkDescriptionDirection.Bidirectional)
				{
					yield return new CoreAttributedLinkDefinition(linkDescription, linkRole, LinkDescriptionDirection.RightToLeft, linkFields, targetObjectType, targetObjectType, !reverseTablesForBidirectionalLinks);
				}
			}
		}

		public ICoreInternalAttributedLinkDefinition GetPrimaryLinkDefinition(ObjectType sourceObjectType, ObjectType targetObjectType)
		{
			if (sourceObjectType == null || targetObjectType == null)
			{
				return null;
			}

			ICoreInternalAttributedLinkDefinition primaryLinkDefinition;
			// Computed only on a cache miss and then stored, so the hierarchy lookup and attribute
			// match run once per type pair.
			if (!_primaryLinkDefinitionCache.TryGetValue(sourceObjectType.Name, targetObjectType.Name, out primaryLinkDefinition))
			{
				primaryLinkDefinition = CalculatePrimaryLinkDefinition(sourceObjectType, targetObjectType);
				_primaryLinkDefinitionCache.Set(sourceObjectType.Name, targetObjectType.Name, primaryLinkDefinition);
			}

			return primaryLinkDefinition;
		}

		private ICoreInternalAttributedLinkDefinition CalculatePrimaryLinkDefinition(ObjectType sourceObjectType, ObjectType targetObjectType)
		{
			string primaryLinkAttribute;

			// No primary link unless a hardcoded hierarchy for the source names a direct-parent
			// attribute for this target.
			var hierarchyDescription = _backendLinkHandler.GetHardcodedHierarchyDescription(sourceObjectType.Name);
			if (hierarchyDescription == null || !hierarchyDescription.TryGetDirectParentLinkAttribute(targetObjectType.Name, out primaryLinkAttribute))
			{
				return null;
			}

			// Takes the first attributed definition whose attribute matches, ignoring case; this
			// gives null when none matches.
			return GetAttributedLinkDefinitions(sourceObjectType, targetObjectType)
				.FirstOrDefault(linkDefinition => string.Equals(linkDefinition.Attribute, primaryLinkAttribute, StringComparison.OrdinalIgnoreCase));
		}

		public ICoreInternalLinkDefinition GetGuidFieldLinkDefinition(ObjectType sourceObjectType, IFieldDefinition fieldDefinition)
		{
			// Only link fields that name a GUID field and have no link attribute qualify; fields
			// that have a link attribute are handled by the attributed path instead.
			if (sourceObjectType == null || fieldDefinition == null ||
				fieldDefinition.FieldType != FieldType.Link ||
				string.IsNullOrEmpty(fieldDefinition.GuidField) ||
				!string.IsNullOrEmpty(fieldDefinition.LinkAttribute))
			{
				return null;
			}

			ICoreInternalLinkDefinition linkDefinition;
			if (!_guidFieldLinkDefinitionCache.TryGetValue(sourceObjectType.Name, fieldDefinition.FieldName, out linkDefinition))
			{
				// Cached by source type and field name, so a later call with another field
				// definition of the same name returns this first instance.
				linkDefinition = new CoreGuidFieldLinkDefinition(sourceObjectType, fieldDefinition);
				_guidFieldLinkDefinitionCache.Set(sourceObjectType.Name, fieldDefinition.FieldName, linkDefinition);
			}

			return linkDefinition;
		}

		private IReadOnlyCollection<IFieldDefinition> GetFieldDefinitionsForAttribute(IObjectTypeDefinition sourceObjectTypeDefinition, ObjectTypeName targetObjectTypeName, string linkAttribute)
		{
			TwoLevelKeyedSet<ObjectTypeName, string, IFieldDefinition> fieldDefinitions;
			if (!_linkFieldDefinitionByAttributeCache.TryGetValue(sourceObjectTypeDefinition.ObjectType.Name, out fieldDefinitions))
			{
				fieldDefinitions = CollectFieldDefinitionsForAttributedLinks(sourceObjectTypeDefinition);
				_linkFieldDefinitionByAttributeCache[sourceObjectTypeDefinition.ObjectType.Name] = fieldDefinitions;
			}

			IReadOnlyList<IFieldDefinition> linkFieldDefinitionList;
			// The attribute key is compared ignoring case, because of the comparer set in
			// CollectFieldDefinitionsForAttributedLinks.
			if (fieldDefinitions.TryGet(targetObjectTypeName, linkAttribute, out linkFieldDefinitionList))
			{
				return linkFieldDefinitionList;
			}

			// No matching link fields gives an empty collection, never null.
			return Array.Empty<IFieldDefinition>();
		}

		private TwoLevelKeyedSet<ObjectTypeName, string, IFieldDefinition> CollectFieldDefinitionsForAttributedLinks(IObjectTypeDefinition sourceObjectTypeDefinition)
		{
			var linkFieldDefinitionsByAttribute = new TwoLevelKeyedSet<ObjectTypeName, string, IFieldDefinition>(null, StringComparer.OrdinalIgnoreCase);

			// The foreach casts each field value to FieldDefinition.
			foreach (FieldDefinition fieldDefinition in sourceObjectTypeDefinition.Fields.Values)
			{
				// Only link fields with a target type and a non-empty attribute are indexed;
				// several fields sharing a target and attribute are collected under the same key.
				if (fieldDefinition.FieldType == FieldType.Link && fieldDefinition.TargetObjectType != null && !string.IsNullOrEmpty(fieldDefinition.LinkAttribute))
				{
					linkFieldDefinitionsByAttribute.Add(fieldDefinition.TargetObjectType.Name, fieldDefinition.LinkAttribute, fieldDefinition);
				}
			}

			return linkFieldDefinitionsByAttribute;
		}
	}
}
