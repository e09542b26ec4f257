/*
 * Holds a two-level table from source object type to target object type to link attribute name,
 * filled by subclasses through RegisterImplicitLinkAttribute, and turns its entries into link
 * definitions on demand. Both public implicit lookups start from the source object's type name,
 * find the attribute for a target and resolve it through the source object's own links without
 * roles. Company/contact-person links are left to subclasses, which use the same
 * TryResolveLinkAttribute helper.
 */
using System.Collections.Generic;
using VelreRa.Collection;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Handler.Link;
using DorvaLin.Core.Framework.Data.Linking;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Linking
{
    public abstract class SpecialLinkDefinitionProviderBase: ISpecialLinkDefinitionProvider
    {
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        /// <summary>
        /// Filled by RegisterImplicitLinkAttribute and read by both implicit lookups, keyed by
        /// source type name, then target type name.
        /// </summary>
        private readonly TwoLevelKeyDictionary<ObjectTypeName, ObjectTypeName, string> _implicitLinkAttributes = new TwoLevelKeyDictionary<ObjectTypeName, ObjectTypeName, string>();

        protected SpecialLinkDefinitionProviderBase(IObjectTypeDefinitionRepository objectTypeDefinitionRepository)
        {
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
        }

        protected void RegisterImplicitLinkAttribute(ObjectTypeName sourceObjectTypeName, ObjectTypeName targetObjectTypeName, string linkAttribute)
        {
            _implicitLinkAttributes.Add(sourceObjectTypeName, targetObjectTypeName, linkAttribute);
        }

        public ICoreLinkDefinition GetImplicitSpecialLinkDefinition(ICoreDataObject sourceCoreDataObject, ObjectType targetObjectType)
        {
            // Both levels must match: an unregistered source type, or a registered source without
            // this target, yields null, as does an attribute that does not resolve.
            if (_implicitLinkAttributes.TryGetSecondLevelItems(sourceCoreDataObject.ObjectTypeName, out IReadOnlyDictionary<ObjectTypeName, string> allSpecialLinkDefinitions) && allSpecialLinkDefinitions.TryGetValue(targetObjectType.Name, out string linkAttribute))
            {
                // Roles are passed as null here, unlike the subclass calls, which pass both roles.
                if (TryResolveLinkAttribute(sourceCoreDataObject, targetObjectType, linkAttribute, null, null, out ICoreAttributedLinkDefinition linkDefinition))
                {
                    return linkDefinition;
                }
            }

            return null;
        }

        public IEnumerable<ICoreLinkDefinition> GetAllImplicitSpecialLinkDefinitions(ICoreDataObject sourceCoreDataObject)
        {
            // As an iterator this runs only when enumerated. A target whose type name the
            // repository does not know, or whose attribute does not resolve, is skipped rather
            // than failing, so an unregistered source yields an empty sequence.
            if (_implicitLinkAttributes.TryGetSecondLevelItems(sourceCoreDataObject.ObjectTypeName, out IReadOnlyDictionary<ObjectTypeName, string> allSpecialLinkDefinitions))
            {
                foreach (KeyValuePair<ObjectTypeName, string> keyValuePair in allSpecialLinkDefinitions)
                {
                    if (_objectTypeDefinitionRepository.TryGetObjectType(keyValuePair.Key, out ObjectType targetObjectType) && TryResolveLinkAttribute(sourceCoreDataObject, targetObjectType, keyValuePair.Value, null, null, out ICoreAttributedLinkDefinition linkDefinition))
                    {
                        yield return linkDefinition;
                    }
                }
            }
        }

        public abstract ICoreLinkDefinition GetCompanyToContactPersonLinkDefinition(ICoreDataObject companyCoreDataObject);

        public abstract ICoreLinkDefinition GetContactPersonToCompanyLinkDefinition(ICoreDataObject contactPersonCoreDataObject);

        protected bool TryResolveLinkAttribute(ICoreDataObject sourceCoreDataObject, ObjectType targetObjectType, string linkAttribute, string sourceRole, string targetRole, out ICoreAttributedLinkDefinition linkDefinition)
        {
            // All lookups resolve with the Default method (roles given explicitly), so both directions and the implicit
            // links behave alike.
            return sourceCoreDataObject.Links.TryResolveAttributedLinkDefinition(targetObjectType, linkAttribute, sourceRole, targetRole, out linkDefinition, CoreLinkDefinitionResolveMethod.Default);
        }
    }
}
