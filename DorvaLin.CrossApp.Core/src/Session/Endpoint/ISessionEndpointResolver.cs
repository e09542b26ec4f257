/*
 * Resolves a server address string to an ISessionEndpoint, optionally auto-accepting certificate
 * issues; this is off by default.
 */
using System.Threading;
using System.Threading.Tasks;

namespace DorvaLin.CrossApp.Core.Session.Endpoint
{
    public interface ISessionEndpointResolver
    {
        Task<ISessionEndpoint> ResolveAsync(string serverAddress, bool autoAcceptCertificateIssues = false, CancellationToken cancellationToken = default);
    }
}
