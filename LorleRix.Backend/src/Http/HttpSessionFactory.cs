/*
 * Creates HttpSessions, each with a new executor from the injected executor factory and its own
 * new cookie container. When given a bare endpoint, it wraps it in a controller that answers every
 * authentication or certificate failure with Fail. Such failures are therefore rethrown without a
 * retry.
 */
using System;
using System.Threading.Tasks;
using LorleRix.Backend.Http.ServerCertificates;

namespace LorleRix.Backend.Http
{
    public class HttpSessionFactory : IHttpSessionFactory
    {
        private readonly IHttpExecutorFactory _httpExecutorFactory;

        public HttpSessionFactory(IHttpExecutorFactory httpExecutorFactory)
        {
            _httpExecutorFactory = httpExecutorFactory;
        }

        public IHttpSession Create(HttpEndpoint endpoint)
        {
            // Passing null makes HttpSession create its own empty cookie container.
            return new HttpSession(new BasicHttpSessionController(endpoint), _httpExecutorFactory.Create(), null);
        }

        public IHttpSession Create(IHttpSessionController sessionController)
        {
            return new HttpSession(sessionController, _httpExecutorFactory.Create(), null);
        }

        /// <summary>
        /// The endpoint never changes here, so HttpSession builds its cached base URI only once.
        /// </summary>
        private class BasicHttpSessionController : IHttpSessionController
        {
            public HttpEndpoint Endpoint { get; }

            public BasicHttpSessionController(HttpEndpoint endpoint)
            {
                Endpoint = endpoint;
            }

            public Task<HttpFailureResolution> OnAuthenticationFailureAsync(Uri failedUri)
            {
                return Task.FromResult(HttpFailureResolution.Fail);
            }

            public Task<HttpFailureResolution> OnServerCertificateVerificationFailureAsync(Uri failedUri, ServerCertificate serverCertificate)
            {
                return Task.FromResult(HttpFailureResolution.Fail);
            }
        }
    }
}
