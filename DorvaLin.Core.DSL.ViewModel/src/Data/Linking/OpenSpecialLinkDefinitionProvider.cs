/*
 * Configures the concrete special links: the constructor registers two implicit link attributes
 * with the base class, and the two overrides resolve the company/contact-person link through the
 * "primaryOrg" attribute, returning null when it cannot be resolved.
 */
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Linking;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Linking
{
    public class OpenSpecialLinkDefinitionProvider: SpecialLinkDefinitionProviderBase
    {
        public OpenSpecialLinkDefinitionProvider(IObjectTypeDefinitionRepository objectTypeDefinitionRepository)
            : base(objectTypeDefinitionRepository)
        {
            // These source/target pairs are what GetImplicitSpecialLinkDefinition and
            // GetAllImplicitSpecialLinkDefinitions look up later, keyed by source type first and
            // target type second.
            RegisterImplicitLinkAttribute(ObjectTypeNames.PhoneCall, ObjectTypeNames.Address, "PHC_Partner");
            RegisterImplicitLinkAttribute(ObjectTypeNames.Opportunity, ObjectTypeNames.Address, "GWOP_Customer");
        }

        public override ICoreLinkDefinition GetCompanyToContactPersonLinkDefinition(ICoreDataObject companyCoreDataObject)
        {
            // The target type is the company's own object type, so both ends share one type; only
            // the role order tells the directions apart, and it is the reverse of the
            // contact-person method below.
            if (TryResolveLinkAttribute(companyCoreDataObject, companyCoreDataObject.ObjectType, "primaryOrg", "is organization", "is primary contact", out ICoreAttributedLinkDefinition linkDefinition))
            {
                return linkDefinition;
            }

            return null;
        }

        public override ICoreLinkDefinition GetContactPersonToCompanyLinkDefinition(ICoreDataObject contactPersonCoreDataObject)
        {
            if (TryResolveLinkAttribute(contactPersonCoreDataObject, contactPersonCoreDataObject.ObjectType, "primaryOrg", "is primary contact", "is organization", out ICoreAttributedLinkDefinition linkDefinition))
            {
                return linkDefinition;
            }

            return null;
        }
    }
}
