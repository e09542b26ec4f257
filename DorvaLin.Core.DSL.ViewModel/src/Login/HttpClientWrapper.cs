using System.Net.Http;
using System.Threading.Tasks;

namespace DorvaLin.Core.DSL.ViewModel.Login
{
    /// <summary>
    /// This class used to Wrap the HttpClient class.
    /// </summary>
    public class HttpClientWrapper : IHttpClientWrapper
    {
        /// <summary>
        /// An instance of HttpClient class.
        /// </summary>
        public HttpClient Client { get; set; }

        /// <summary>
        /// An async task for sending HTTP requests.
        /// </summary>
        /// <param name="request">The request to send.</param>
        /// <returns>The task object representing the HTTP response content.</returns>
        public async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request)
        {
            // Client must be set before this is called. A null Client throws here.
            return await Client.SendAsync(request);
        }
    }
}
