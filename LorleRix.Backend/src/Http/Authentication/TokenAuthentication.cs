/*
 * Puts a scheme and token given by the caller into the Authorization header unchanged.
 */
using System.Net.Http;
using System.Net.Http.Headers;

namespace LorleRix.Backend.Http.Authentication
{
    public class TokenAuthentication : IHttpAuthentication
    {
        private readonly string _tokenType;
        private readonly string _token;

        public TokenAuthentication(string tokenType, string token)
        {
            _tokenType = tokenType;
            _token = token;
        }

        public void Apply(HttpRequestMessage request, HttpClientHandler clientHandler)
        {
            // Needs a non-empty type and a non-null token; an empty token is still sent with its
            // scheme.
            if (!string.IsNullOrEmpty(_tokenType) && _token != null)
            {
                request.Headers.Authorization = new AuthenticationHeaderValue(_tokenType, _token);
            }
        }
    }
}
