/*
 * Web service whose GetBasePath override on FixedBasePathWebService returns the constant
 * "TortaVel/rest".
 */
using VelreRa.Http;

namespace LorleRix.Backend.Rest.Common.Http
{
    public class TortaVelWebService : FixedBasePathWebService
    {
        protected override string GetBasePath()
        {
            return "TortaVel/rest";
        }
    }
}
