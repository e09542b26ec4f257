/*
 * Immutable username and password pair that precomputes an HTTP Basic Authorization header value
 * when it is constructed.
 */
namespace DorvaLin.Core.Framework.Common.Web.Security
{
    using System;
    using System.Text;

    public class WebCredentials
    {
        public string Username { get; }
        public string Password { get; }
        public string AuthorizationValue { get; }

        public WebCredentials(string username, string password)
        {
            Username = username;
            Password = password;
            // Example: "user" and "pw" become "user:pw" in UTF-8, which Base64-encodes to "Basic
            // dXNlcjpwdw==".
            AuthorizationValue = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(username + ":" + password));
        }
    }
}
