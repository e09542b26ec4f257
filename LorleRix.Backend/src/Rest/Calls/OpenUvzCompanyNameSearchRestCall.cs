/*
 * Tags the company name search from UvzCompanyNameSearchRestCallBase with
 * RestServerInterfaceVersion v11.0 and passes the query unchanged to the base constructor.
 */
using LorleRix.Backend.Rest.Attributes;

namespace LorleRix.Backend.Rest.Calls
{
    [RestServerInterfaceVersion("v11.0")]
    public class OpenUvzCompanyNameSearchRestCall : UvzCompanyNameSearchRestCallBase
    {
        public OpenUvzCompanyNameSearchRestCall(string query) : base(query) { }
    }
}
