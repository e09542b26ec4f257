/*
 * Bundles a web service and credentials with proxy settings; Id is rebuilt from them on each read.
 */
using System.Net;

namespace VelreRa.Http
{
    public class LoginData : ILoginData
    {
        public IWebService WebService { get; }
        public Credentials Credentials { get; }
        public IWebProxy Proxy { get; set; }
        public bool UseDefaultCredentials { get; set; }
        public string Id => $"{Credentials?.Tenant}\\{Credentials?.UserName}@{WebService?.Host}:{WebService?.Port}{WebService?.BasePath}";

        public LoginData(IWebService webService, Credentials credentials)
        {
            WebService = webService;
            Credentials = credentials;
        }
    }
}
