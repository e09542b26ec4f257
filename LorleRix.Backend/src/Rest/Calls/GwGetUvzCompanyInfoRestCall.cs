/*
 * Requests company info for an EBID number against server interface version v7.0, using the base
 * class request unchanged.
 */
using LorleRix.Backend.Rest.Attributes;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    [RestServerInterfaceVersion("v7.0")]
    public class GwGetUvzCompanyInfoRestCall : GetUvzCompanyInfoRestCallBase
    {
        public GwGetUvzCompanyInfoRestCall(string ebidNumber)
            : base(ebidNumber)
        {
        }
    }
}
