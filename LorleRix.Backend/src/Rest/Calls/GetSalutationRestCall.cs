/*
 * Asks the server to compute a salutation by posting the person's name fields as JSON, with the
 * REST interface version set to v6.0. PostBody is regenerated from the current property values on
 * every read.
 */
using Newtonsoft.Json.Linq;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    [RestServerInterfaceVersion("v6.0")]
    [HttpMethodPost(nameof(PostBody))]
    [HttpHeader("Content-Type", "application/json")]
    [HttpHeader("Accept", "application/json")]
    [RestPath("type/address/salutation")]
    public sealed class GetSalutationRestCall : XrmRestCall<Salutation>
    {
        public string Name { get; set; }

        public string ChristianName { get; set; }

        public string PreferredLanguage { get; set; }

        public string Gender { get; set; }

        public string NamePrefix { get; set; }

        public JObject PostBody => GeneratePostBody();

        public GetSalutationRestCall(string name, string christianName, string preferredLanguage, string gender, string namePrefix)
        {
            Name = name;
            ChristianName = christianName;
            // Lower-cased with the current culture. A null language stays null and is later sent
            // as an empty string.
            PreferredLanguage = preferredLanguage?.ToLower();
            Gender = gender;
            NamePrefix = namePrefix;
        }

        /// <summary>
        /// The four fixed keys are always present, and null values become "". NAMEPREFIX is added
        /// only when it is non-empty, so a missing prefix is omitted rather than sent blank.
        /// </summary>
        private JObject GeneratePostBody()
        {
            var postBody = new JObject
            {
                {"NAME", Name ?? string.Empty},
                {"CHRISTIANNAME", ChristianName ?? string.Empty},
                {"PREFERREDLANGUAGE", PreferredLanguage ?? string.Empty},
                {"GENDER", Gender ?? string.Empty}
            };

            if (!string.IsNullOrEmpty(NamePrefix))
            {
                postBody["NAMEPREFIX"] = NamePrefix;
            }

            return JObject.FromObject(postBody);
        }
    }
}
