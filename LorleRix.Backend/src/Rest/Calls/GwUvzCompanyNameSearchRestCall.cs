/*
 * Searches companies by name for a query string against server interface v7.0, using the base
 * class request unchanged.
 */
using LorleRix.Backend.Rest.Attributes;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    [RestServerInterfaceVersion("v7.0")]
    public class GwUvzCompanyNameSearchRestCall : UvzCompanyNameSearchRestCallBase
    {
        public GwUvzCompanyNameSearchRestCall(string query) : base(query)
        {
        }
    }
}
