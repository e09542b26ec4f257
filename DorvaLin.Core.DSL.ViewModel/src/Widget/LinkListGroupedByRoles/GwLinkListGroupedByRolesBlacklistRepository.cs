/*
 * Supplies three sets of link attribute names for a pair of source and target object types: names
 * to hide, names to show read-only and names that stay editable. The hidden and read-only sets
 * depend on whether the backend link handler returns a hardcodedhierarchy description for the
 * source type. The read-only set starts from a fixed list and adds the hierarchy's direct parent
 * link attribute for the target type, but only when the source type's definition declares a link
 * with that name. That check is cached per session under the source and target type names.
 */
using System.Collections.Generic;
using System.Linq;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.Backend.Services.Linking;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Description;

namespace DorvaLin.Core.DSL.ViewModel.Widget.LinkListGroupedByRoles
{
    /// <summary>
    /// The target type is unused by the hidden set, and the editable set looks only at the two type
    /// names.
    /// </summary>
    public class GwLinkListGroupedByRolesBlacklistRepository : ILinkListGroupedByRolesBlacklistRepository
    {
        private readonly IBackendLinkHandler _backendLinkHandler;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        /// <summary>
        /// Keyed first by source type name, then by target type name. The value is the checked
        /// primary link attribute, or null when the pair has none.
        /// </summary>
        private readonly SessionAwareTwoLevelKeyDictionary<ObjectTypeName, ObjectTypeName, string> _primaryLinkAttributeCache;
        /// <summary>
        /// Returned as read-only for every source and target pair, with or without a hierarchy
        /// description.
        /// </summary>
        private readonly string[] _readOnlyLinkAttributes =
        {
            "L2UTicketFAQ",
            "L2UTicketMelder",
            "L2UTicketPart",
            "L2UTicketProd",
            "L2UTSKPU",
            "L2UTSKSA",
            "L2USRVADR",
            "L2UAdrPU",
            "L2UITTRPU",
            "INVRCPCONTACT",
            "INVFOLLOWVOUCH",
            "REG_RESOURCE",
            "EV_REGISTRATION",
            "EV_APP_REG",
            "EV_REG_APP_REG",
            "EV_APPOINTMENT",
            "L2USAPU",
            "L2UProdPU",
        };

        /// <summary>
        /// Returned only for Opportunity and Address, in either direction.
        /// </summary>
        private readonly string[] _alwaysEditableOpportunityAddressLinkAttributes =
        {
            "VENDOR",
            "VENDOR2",
            "VENDOR3",
        };

        public GwLinkListGroupedByRolesBlacklistRepository(IBackendLinkHandler backendLinkHandler, IObjectTypeDefinitionRepository objectTypeDefinitionRepository, ISessionAwareCacheManager sessionAwareCacheManager)
        {
            this._backendLinkHandler = backendLinkHandler;
            this._objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            this._primaryLinkAttributeCache = new SessionAwareTwoLevelKeyDictionary<ObjectTypeName, ObjectTypeName, string>(sessionAwareCacheManager, null, null);
        }

        /// <summary>
        /// This is an iterator, so the backend handler is only asked when the result is enumerated.
        /// It yields nothing without a hierarchy description, otherwise exactly one attribute.
        /// </summary>
        public IEnumerable<string> GetHiddenLinkAttributes(ObjectType sourceObjectType, ObjectType targetObjectType)
        {
            var hardcodedHierarchyDescription = _backendLinkHandler.GetHardcodedHierarchyDescription(sourceObjectType.Name);
            if (hardcodedHierarchyDescription != null)
            {
                yield return hardcodedHierarchyDescription.TransitiveParentLinkAttribute;
            }
        }

        /// <summary>
        /// Unlike the hidden set, the hierarchy lookup runs right away here, while the Concat below
        /// stays lazy.
        /// </summary>
        public IEnumerable<string> GetReadOnlyLinkAttributes(ObjectType sourceObjectType, ObjectType targetObjectType)
        {
            var result = _readOnlyLinkAttributes.AsEnumerable();

            var hardcodedHierarchyDescription = _backendLinkHandler.GetHardcodedHierarchyDescription(sourceObjectType.Name);
            // The cache is only consulted when a hierarchy description exists, so pairs without
            // one are never cached.
            if (hardcodedHierarchyDescription != null && TryGetPrimaryLinkAttribute(hardcodedHierarchyDescription, sourceObjectType, targetObjectType, out string primaryLinkAttribute))
            {
                // Appends one name to the 18 fixed ones, giving 19 entries when the primary
                // attribute is valid.
                result = result.Concat(primaryLinkAttribute.Yield());
            }

            return result;
        }

        public IEnumerable<string> GetAlwaysEditableLinkAttributes(ObjectType sourceObjectType, ObjectType targetObjectType)
        {
            // Sondersystem GW-469: Nur im Bereich Opportunity/Angebot müssen die Adressen immer editierbar sein.
            if (sourceObjectType.Name == ObjectTypeNames.Opportunity && targetObjectType.Name == ObjectTypeNames.Address ||
                sourceObjectType.Name == ObjectTypeNames.Address && targetObjectType.Name == ObjectTypeNames.Opportunity)
            {
                // Hands out the field array itself, not a copy.
                return _alwaysEditableOpportunityAddressLinkAttributes;
            }
            return Enumerable.Empty<string>();
        }

        /// <summary>
        /// Reads the cache first. On a miss, it asks the hierarchy for the direct parent attribute
        /// toward the target type, keeps it only if the source definition declares it, and caches
        /// the outcome.
        /// </summary>
        private bool TryGetPrimaryLinkAttribute(HardcodedHierarchyDescription hardcodedHierarchyDescription, ObjectType sourceObjectType, ObjectType targetObjectType, out string primaryLinkAttribute)
        {
            if (!_primaryLinkAttributeCache.TryGetValue(sourceObjectType.Name, targetObjectType.Name, out primaryLinkAttribute))
            {
                // Both steps must succeed. A name the hierarchy reports but the definition lacks
                // is discarded as null.
                if (!(hardcodedHierarchyDescription.TryGetDirectParentLinkAttribute(targetObjectType.Name, out primaryLinkAttribute) && IsValidLinkAttribute(sourceObjectType, targetObjectType, primaryLinkAttribute)))
                {
                    primaryLinkAttribute = null;
                }

                // Null results are written too, so a failed check is stored alongside successful
                // ones.
                _primaryLinkAttributeCache.Set(sourceObjectType.Name, targetObjectType.Name, primaryLinkAttribute);
            }

            // A cached null or empty value reports false, so nothing is appended.
            return !string.IsNullOrEmpty(primaryLinkAttribute);
        }

        /// <summary>
        /// Valid means a non-empty name, a known definition for the source type, and a link
        /// description toward the target type whose attribute matches ignoring case.
        /// </summary>
        private bool IsValidLinkAttribute(ObjectType sourceObjectType, ObjectType targetObjectType, string linkAttribute)
        {
            return !string.IsNullOrEmpty(linkAttribute) && _objectTypeDefinitionRepository.TryGetObjectTypeDefinition(sourceObjectType, out IObjectTypeDefinition objectTypeDefinition)
                   && objectTypeDefinition.LinkDescriptions[targetObjectType.Name].Any(linkDescription => string.Equals(linkDescription.LinkAttribute, linkAttribute, System.StringComparison.OrdinalIgnoreCase));
        }
    }
}
