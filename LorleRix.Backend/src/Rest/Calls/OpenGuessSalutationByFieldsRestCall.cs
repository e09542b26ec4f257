/*
 * Posts a data object's fields as JSON to type/address/salutation on server interface v12.0 and
 * expects a guessed salutation back.
 */
using Newtonsoft.Json.Linq;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    [RestServerInterfaceVersion("v12.0")]
    [RestPath("type/address/salutation")]
    [HttpMethodPost("PostBody")]
    [HttpHeader("Content-Type", "application/json")]
    [HttpHeader("Accept", "application/json")]

    public sealed class OpenGuessSalutationByFieldsRestCall : XrmRestCall<GuessedSalutation>
    {
        /// <summary>
        /// The body is rebuilt on every read, so it reflects the data object as it is when the
        /// request is built.
        /// </summary>
        public JObject PostBody => GeneratePostBody();

        private readonly IDataObject _dataObject;


        public OpenGuessSalutationByFieldsRestCall(IDataObject dataObject)
        {
            _dataObject = dataObject;
        }

        private JObject GeneratePostBody()
        {
            // A null data object yields an empty JSON object with no fields property.
            if (_dataObject == null)
            {
                return new JObject();
            }

            // Only the fields property of the serialized object is sent, and every other
            // serialized member is dropped.
            return new JObject
            {
                {"fields", JObject.FromObject(_dataObject).GetValue("fields")}
            };
        }
    }
}
