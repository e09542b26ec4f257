/*
 * Implements IWindowsAuthenticationWebService and differs from its FixedBasePathWebService base
 * only by overriding GetBasePath to return "sso.svc".
 */
using VelreRa.Http;

namespace LorleRix.Backend.Rest.Common.Http
{
    public class WindowsAuthenticationWebService : FixedBasePathWebService, IWindowsAuthenticationWebService
    {
        protected override string GetBasePath()
        {
            return "sso.svc";
        }
    }
}
