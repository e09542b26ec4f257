using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Http;

namespace LorleRix.Backend.Interface.Http
{
    /// <summary>
    /// Puts the login's web service address in front of a request's relative URL, e.g.
    /// "https://host:443/genesisrest.svc/v6.0/checklogin", adds the user's credentials unless the
    /// request goes without them, and hands the request to the transport.
    /// </summary>
    public abstract class HttpExecutorBase : IHttpExecutor
    {
        public ILoginData LoginData { get; }

        protected HttpExecutorBase(ILoginData loginData)
        {
            LoginData = loginData;
        }

        public virtual Task<HttpResponse> ExecuteAsync(HttpRequest request, CancellationToken? cancellationToken = default(CancellationToken?))
        {
            var url = CreateUrl(request);

            if (request.UseAuthentication)
            {
                AddAuthorizationHeader(request);
            }

            return ExecuteAsync(url, request, cancellationToken);
        }

        protected abstract Task<HttpResponse> ExecuteAsync(string url, HttpRequest request, CancellationToken? cancellationToken);

        private string CreateUrl(HttpRequest request)
        {
            var webService = LoginData.WebService;
            var url = new StringBuilder();
            url.Append(webService.Ssl ? "https://" : "http://");
            url.Append(webService.Host);
            url.Append(':');
            url.Append(webService.Port);
            url.Append('/');

            var basePath = webService.BasePath?.Trim('/');
            if (!string.IsNullOrEmpty(basePath))
            {
                url.Append(basePath);
                url.Append('/');
            }

            url.Append((request.RelativeUrl ?? string.Empty).TrimStart('/'));
            return url.ToString();
        }

        /// <summary>
        /// Basic authentication with "user:password"; nothing is added without a user name.
        /// </summary>
        private void AddAuthorizationHeader(HttpRequest request)
        {
            var credentials = LoginData.Credentials;
            if (string.IsNullOrEmpty(credentials?.UserName))
            {
                return;
            }

            var encoded = Convert.ToBase64String(Encoding.UTF8.GetBytes(credentials.UserName + ":" + credentials.Password));
            request.Headers["Authorization"] = "Basic " + encoded;
        }
    }
}
