/*
 * Declares an HTTP session tied to one server host, port and security setting. The session
 * composes absolute URIs from relative paths, exposes its authentication headers and per-URL
 * cookies, and executes requests. A controller supplies the endpoint and, after an authentication
 * or server-certificate failure, returns an HttpFailureResolution that decides between failing and
 * retrying. The factory builds a session from either a bare endpoint or such a controller.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace LorleRix.Backend.Http
{
    public interface IHttpSession
    {
        string ServerHost { get; }
        int ServerPort { get; }
        bool Secure { get; }

        Uri ComposeUri(string relativePathQueryAndFragment);

        IEnumerable<KeyValuePair<string, string>> GetAuthenticationHeaders();

        IEnumerable<KeyValuePair<string, string>> GetCookies(string url);
        
        Task<HttpResponse> ExecuteAsync(HttpRequest request, CancellationToken? cancellationToken = null);
    }

    public interface IHttpSessionController
    {
        HttpEndpoint Endpoint { get; }

        Task<HttpFailureResolution> OnAuthenticationFailureAsync(Uri failedUri);

        Task<HttpFailureResolution> OnServerCertificateVerificationFailureAsync(Uri failedUri, ServerCertificates.ServerCertificate serverCertificate);
    }

    public interface IHttpSessionFactory
    {
        IHttpSession Create(HttpEndpoint endpoint);

        IHttpSession Create(IHttpSessionController sessionController);
    }
}
