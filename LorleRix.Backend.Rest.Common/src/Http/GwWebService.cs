/*
 * Web service whose requests go under the fixed base path genesisrest.svc.
 */
using VelreRa.Http;

namespace LorleRix.Backend.Rest.Common.Http
{
    // ReSharper disable once InconsistentNaming
    public class GwWebService : FixedBasePathWebService
    {
        protected override string GetBasePath()
        {
            return "genesisrest.svc";
        }
    }
}
