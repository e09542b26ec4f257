/*
 * License identifiers as string constants. The values mix styles, such as MODULE_425 and a dotted
 * name, so each must be used exactly as written.
 */
namespace LorleRix.DomainEntity
{
    public static class LicenseNames
    {
        public const string GwPremium = "ZALDETOR_GW_PREMIUM";

        public const string Echobot = "EBID_ECHOBOT";

        public const string CpqClient = "CPQ_CLIENT";

        public const string MdmId = "MOBILE_DEVICE_MANAGEMENT_ADMINISTRATION";

        public const string MdmNumber = "MODULE_425";
        
        public const string EbidInsights = "EBID_INSIGHTS";

        public const string BusinessProfile = "BUSINESSPROFILE";
        
        public const string OnlyOffice = "SMARTDESIGNX.ONLYOFFICE";
    }
}
