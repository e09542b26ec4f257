/*
 * Logs in with a GET to login, passing the database name and language code as query values, and
 * returns the whole response body as text. It derives from RestCall directly, so the version
 * prefix and the JSON and language headers of XrmRestCall do not apply.
 */
using System.IO;
using System.Threading.Tasks;
using VelreRa.Attributes;
using VelreRa.Http;
using VelreRa.Rest;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    [RestPath("login")]
    [QueryParameter("database", "{DatabaseName}")]
    [QueryParameter("language", "{LanguageCode}")]
    [HttpMethodGet]
    public class WindowsAuthenticationRestCall : RestCall<string>
    {
        public string DatabaseName { get; set; }
        public string LanguageCode { get; set; }

        protected override Task ProcessResponseAsync(HttpResponse httpResponse, RestResponse<string> restResponse)
        {
            // Both the reader and the content stream are disposed once the body has been read.
            using (Stream stream = httpResponse.Content)
            {
                using (var sr = new StreamReader(stream))
                {
                    string response = sr.ReadToEnd();
                    restResponse.Entity = response;
                }
            }
            return Task.FromResult(0);
        }
    }
}
