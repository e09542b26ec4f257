/*
 * Adds HTTP Basic credentials: the constructor encodes "username:password" once, and Apply sets
 * that value as the Authorization header on each request it is given.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace LorleRix.Backend.Http.Authentication
{
    public class BasicAuthentication : IHttpAuthentication
    {
        private readonly string _encodedCredentials;

        public BasicAuthentication(string username, string password)
        {
            // A null or empty username leaves no credentials, so Apply adds no header; a null
            // password is joined as empty text.
            if (!string.IsNullOrEmpty(username))
            {
                _encodedCredentials = EncodeCredentials(username + ":" + password);
            }
        }

        public void Apply(HttpRequestMessage request, HttpClientHandler clientHandler)
        {
            if (!string.IsNullOrEmpty(_encodedCredentials))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Basic", _encodedCredentials);
            }
        }

        /// <summary>
        /// Encodes as UTF-8, then Base64, so "ab:cd" becomes "YWI6Y2Q=".
        /// </summary>
        private static string EncodeCredentials(string credentials) =>
            Convert.ToBase64String(Encoding.UTF8.GetBytes(credentials));
    }
}
