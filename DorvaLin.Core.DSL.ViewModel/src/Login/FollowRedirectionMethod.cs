using VelreRa.Logging;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace DorvaLin.Core.DSL.ViewModel.Login
{
    /// <summary>
    /// FollowRedirectionMethod
    /// </summary>
    public class FollowRedirectionMethod : IFollowRedirectionMethod
    {
        /// <summary>
        /// Caps the number of requests sent. If the tenth response is still a redirect, its
        /// Location is returned without ever being requested.
        /// </summary>
        private const int FOLLOW_MAX_REDIRECTS = 10;

        /// <summary>
        /// Represents a log object.
        /// </summary>
        private static readonly ILogger Logger = LogManager.Get<ServerRedirectHandlerBase>();

        /// <summary>
        /// Send request to Server and gets final Url after doing redirection.
        /// </summary>
        /// <param name="client">HttpClient.</param>
        /// <param name="startUri">Uri after Redirection.</param>
        /// <returns></returns>
        public async Task<Uri> FollowRedirections(IHttpClientWrapper client, Uri startUri)
        {
            // Each pass sends one GET. Whatever ends the loop, the last address reached is
            // returned, so failures never throw from here.
            Uri currentUri = startUri;
            for (int i = 0; i < FOLLOW_MAX_REDIRECTS; i++)
            {
                // Send Request.
                var request = SetupHttpRequestMessage(currentUri);

                // Get Response
                var response = await SendRequestAndGetResponse(client, request);

                // Exit if Response is not redirection.
                if (!IsServerRedirect(response))
                {
                    // A null response from a failed send also lands here, so the address whose
                    // request failed is what the caller gets back.
                    break;
                }

                var redirectUri = GetHeaderValue("location", response?.Headers);
                if (string.IsNullOrEmpty(redirectUri))
                {
                    break;
                }

                // A relative Location such as "/login" stops the walk. It is not resolved against
                // the current address.
                if (!Uri.IsWellFormedUriString(redirectUri, UriKind.Absolute))
                {
                    break;
                }

                // Setup next redirect Uri.
                currentUri = new Uri(redirectUri);
            }

            return currentUri;
        }

        /// <summary>
        /// Setup request message.
        /// </summary>
        /// <param name="requestUri">Request Uri</param>
        /// <returns>A HttpRequestMessage</returns>
        private HttpRequestMessage SetupHttpRequestMessage(Uri requestUri)
        {
            // Create request message
            var request = new HttpRequestMessage
            {
                Method = HttpMethod.Get,
                RequestUri = requestUri
            };

            return request;
        }

        /// <summary>
        /// Gets Http Response Message.
        /// </summary>
        /// <param name="client">Http Client</param>
        /// <param name="request">Http Request Message</param>
        /// <returns>Http Response Message</returns>
        private async Task<HttpResponseMessage> SendRequestAndGetResponse(IHttpClientWrapper client, HttpRequestMessage request)
        {
            if (client == null || request == null)
            {
                return null;
            }

            try
            {
                // Only 3xx responses that reach this point are followed. A client that follows
                // redirects itself hands back the final response, so the loop stops after one
                // pass.
                return await client.SendAsync(request);
            }
            catch (Exception ex)
            {
                // Any send failure, including a wrapper with no client set, is logged and turned
                // into a null response instead of being thrown.
                Logger.Error("Error checking if the Url is redirected", ex);
                return null;
            }
        }

        /// <summary>
        /// Checks whether response is Redirection.
        /// </summary>
        /// <param name="httpResponseMessage">Http response message</param>
        /// <returns>Returns true if response has redirection request.</returns>
        private bool IsServerRedirect(HttpResponseMessage httpResponseMessage)
        {
            if (httpResponseMessage == null)
            {
                return false;
            }

            // Covers 301, 302, 303 and 307. Any other status ends the walk.
            return httpResponseMessage.StatusCode == HttpStatusCode.Moved ||
                    httpResponseMessage.StatusCode == HttpStatusCode.Found ||
                    httpResponseMessage.StatusCode == HttpStatusCode.RedirectMethod ||
                    httpResponseMessage.StatusCode == HttpStatusCode.RedirectKeepVerb;
        }

        /// <summary>
        /// Gets Http Response Header.
        /// </summary>
        /// <param name="headerKey">String</param>
        /// <param name="httpResponseHeaders">Http Response header</param>
        /// <returns>First Value string</returns>
        private string GetHeaderValue(string headerKey, System.Net.Http.Headers.HttpResponseHeaders httpResponseHeaders)
        {
            if (headerKey == null || httpResponseHeaders == null)
            {
                return null;
            }

            System.Collections.Generic.IEnumerable<string> values;
            // The return value is ignored. A missing header leaves values null, which is handled
            // below.
            httpResponseHeaders.TryGetValues(headerKey, out values);
            if (values == null)
            {
                return null;
            }

            // When several Location values are present, only the first is used.
            return values.FirstOrDefault();
        }
    }
}
