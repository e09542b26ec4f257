/*
 * Returns the client security that fits a given server security and server base URI.
 */
using DorvaLin.Core.Framework.Common.Web.Hosting.Server.Security;

namespace DorvaLin.Core.Framework.Common.Web.Security
{
    internal interface IWebClientSecurityProvider
    {
        IWebClientSecurity Get(IWebServerSecurity serverSecurity, System.Uri serverBaseUri);
    }
}
