using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Data.Linking;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Linking;
using LorleRix.DomainEntity;

namespace DorvaLin.CrossApp.gW
{
    /// <summary>
    /// The gW link definitions that are not configured explicitly: phone calls and opportunities
    /// link to their address implicitly. A company and its contact persons are tied by the
    /// contact person's primary organisation field, not by an attributed link, so no link
    /// definition is given for them.
    /// </summary>
    public class GwSpecialLinkDefinitionProvider : SpecialLinkDefinitionProviderBase
    {
        public GwSpecialLinkDefinitionProvider(IObjectTypeDefinitionRepository objectTypeDefinitionRepository)
            : base(objectTypeDefinitionRepository)
        {
            RegisterImplicitLinkAttribute(ObjectTypeNames.PhoneCall, ObjectTypeNames.Address, "PHC_Partner");
            RegisterImplicitLinkAttribute(ObjectTypeNames.Opportunity, ObjectTypeNames.Address, "GWOP_Customer");
        }

        public override ICoreLinkDefinition GetCompanyToContactPersonLinkDefinition(ICoreDataObject companyCoreDataObject)
        {
            return null;
        }

        public override ICoreLinkDefinition GetContactPersonToCompanyLinkDefinition(ICoreDataObject contactPersonCoreDataObject)
        {
            return null;
        }
    }
}
