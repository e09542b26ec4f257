/*
 * Sends a phone number and a country code as a JSON POST body to the v7.0 address formatting route
 * and returns the formatted number as a string.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;

namespace LorleRix.Backend.Rest.Calls
{
    [RestServerInterfaceVersion("v7.0")]
    [RestPath("type/ADDRESS/formatphonenumber")]
    [HttpHeader("Content-Type", "application/json")]
    [HttpMethodPost(nameof(PostBody))]
    public class FormatPhoneNumberRestCall : XrmRestCall<string>
    {
        public JObject PostBody => GeneratePostBody();
        
        private readonly string _phoneNumber;
        private readonly string _countryCode;

        public FormatPhoneNumberRestCall(string phoneNumber, string countryCode)
        {
            _phoneNumber = phoneNumber;
            _countryCode = countryCode;
        }

        private JObject GeneratePostBody()
        {
            return new JObject
            {
                {"phoneNumber", _phoneNumber},
                {"countryCode", _countryCode}
            };
        }

        /// <summary>
        /// Reads the reply as a JSON object and takes its "phoneNumber" property. When that
        /// property is missing, the result is null rather than an exception.
        /// </summary>
        protected override string DeserializeResponse(JsonReader jsonReader)
        {
            return JsonSerializer.Deserialize<JObject>(jsonReader)["phoneNumber"]?.Value<string>();
        }
    }
}
