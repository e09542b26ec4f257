/*
 * Changes the handler, not the request, so the handler sends the logged-on user's default
 * credentials.
 */
using System.Net.Http;

namespace LorleRix.Backend.Http.Authentication
{
    public class NtlmAuthentication : IHttpAuthentication
    {
        public void Apply(HttpRequestMessage request, HttpClientHandler clientHandler)
        {
            clientHandler.UseDefaultCredentials = true;
        }
    }
}
