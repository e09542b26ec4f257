/*
 * Sends a GET to login with the database and language query values taken from DatabaseName and
 * LanguageCode, and returns the raw response body as a string rather than a deserialized object.
 */
using System.IO;
using System.Threading.Tasks;
using LorleRix.Backend.Http;
using LorleRix.Backend.Rest.Attributes;

namespace LorleRix.Backend.Rest.Calls.Sso
{
    [RestPath("login")]
    [QueryParameter("database", "{"+nameof(DatabaseName)+"}")]
    [QueryParameter("language", "{" + nameof(LanguageCode) + "}")]
    [HttpMethodGet]
    public class SsoLoginRestCall : RestCall<string>
    {
        public string DatabaseName { get; set; }

        public string LanguageCode { get; set; }

        /// <summary>
        /// Reads the response content to its end as text and stores it as the entity. The using
        /// blocks dispose the reader and the content stream. Nothing here awaits, so a completed
        /// task is returned.
        /// </summary>
        protected override Task ProcessResponseAsync(HttpResponse httpResponse, RestResponse<string> restResponse)
        {
            using (var stream = httpResponse.Content)
            {
                using (var reader = new StreamReader(stream))
                {
                    var entity = reader.ReadToEnd();
                    restResponse.Entity = entity;
                }
            }

            return Task.CompletedTask;
        }
    }
}
