/*
 * Asks for address duplicates by POSTing a body that holds only the "fields" object of the given
 * data object. Each read of PostBody copies the fields into a new DataObject of the same type,
 * serializes it and keeps just its "fields" token.
 */
using VelreRa.Attributes;
using Newtonsoft.Json.Linq;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    [RestPath("/type/address/duplicates"),
     HttpMethodPost("PostBody"),
     HttpHeader("Content-Type", "application/json"),
     HttpHeader("Accept", "application/json"),
     IgnoreSerializeToStream()]
    public class OpenGetAddressDuplicatesRestCall : XrmRestCall<DomainEntity.DuplicateCheck.DuplicatedAddressCandidates>
    {
        private readonly IDataObject _dataObject;

        public OpenGetAddressDuplicatesRestCall(IDataObject dataObject)
        {
            _dataObject = dataObject;
        }

        public JObject PostBody => GeneratePostBody();

        private JObject GeneratePostBody()
        {
            // Only the field entries carry over, each stored through SetField, so other state of
            // the original record does not reach the body.
            var dataObject = CreateDataObjectForConvertingFields(_dataObject);

            var postBody = new JObject();
            postBody.Add("fields", JObject.FromObject(dataObject).GetValue("fields"));

            return postBody;
        }

        private DataObject CreateDataObjectForConvertingFields(IDataObject originalDataObject)
        {
            var dataObject = new DataObject(originalDataObject.ObjectTypeName);
            foreach (var field in originalDataObject.Fields)
            {
                dataObject.SetField(field.Key, field.Value);
            }

            return dataObject;
        }
    }
}
