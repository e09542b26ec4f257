/*
 * Declares web view security decisions for a host, or for a host's server certificate given either
 * as a hash or as an object. It adds an asynchronous approval request, plus try-lookups of a
 * client certificate and credentials. The decisions require a port, while the lookups accept a
 * null port.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Cryptography;
using LorleRix.Backend.Http.ServerCertificates;

namespace DorvaLin.Core.Framework.Common.Web.Security
{
    public interface IWebViewSecurity
    {
        WebViewSecurityAction GetActionForHost(string host, int port);
        WebViewSecurityAction GetActionForCertificate(string host, int port, byte[] serverCertificateHash);
        WebViewSecurityAction GetActionForCertificate(string host, int port, ServerCertificate serverCertificate);
        Task<WebViewSecurityAction> RequestApprovalAsync(string host, int port, ServerCertificate serverCertificate);
        bool TryGetClientCertificate(string host, int? port, out ICrossCertificateWithPrivateKey clientCertificate);
        bool TryGetCredentials(string host, int? port, out WebCredentials credentials);
    }
}
