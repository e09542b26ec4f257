/*
 * Declares a hook that adds authentication to an outgoing request and the handler that will send
 * it.
 */
using System.Net.Http;

namespace LorleRix.Backend.Http.Authentication
{
    public interface IHttpAuthentication
    {
        void Apply(HttpRequestMessage request, HttpClientHandler clientHandler);
    }
}
