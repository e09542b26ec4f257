/*
 * Web service whose requests go under the fixed base path open/rest.
 */
using VelreRa.Http;

namespace LorleRix.Backend.Rest.Common.Http {
    public class PIAWebService : FixedBasePathWebService
    {
        protected override string GetBasePath()
        {
            return "open/rest";
        }
    }
}
