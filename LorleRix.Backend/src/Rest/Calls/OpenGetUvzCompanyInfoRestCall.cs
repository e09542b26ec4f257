/*
 * Requests company info for an EBID number against server interface version v11.0, using the base
 * class request unchanged.
 */
using LorleRix.Backend.Rest.Attributes;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    [RestServerInterfaceVersion("v11.0")]
    public class OpenGetUvzCompanyInfoRestCall : GetUvzCompanyInfoRestCallBase
    {
        public OpenGetUvzCompanyInfoRestCall(string ebidNumber)
            : base(ebidNumber)
        {
        }
    }
}
