/*
 * Asks type/address/duplicates for duplicate candidates by posting a data object's fields. Fields
 * holding an ArrayFieldValueList are left out: the remaining fields are copied into a fresh
 * DataObject of the same type before it is serialized.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.DuplicateCheck;

namespace LorleRix.Backend.Rest.Calls
{
    [HttpMethodPost("PostBody")]
    [HttpHeader("Content-Type", "application/json")]
    [HttpHeader("Accept", "application/json")]
    [RestPath("type/address/duplicates")]

    public class OpenGetAddressDuplicatesRestCall : XrmRestCall<DuplicatedAddressCandidates>
    {
        private readonly IDataObject _dataObject;

        public OpenGetAddressDuplicatesRestCall(IDataObject dataObject)
        {
            _dataObject = dataObject;
        }

        public JObject PostBody => GeneratePostBody();

        private JObject GeneratePostBody()
        {
            // Runs on each read of PostBody, so the copy reflects the original's fields at that
            // moment.
            var dataObject = CreateDataObjectForConvertingFields(_dataObject);

            return new JObject
            {
                {"fields", JObject.FromObject(dataObject).GetValue("fields")}
            };
        }

        private DataObject CreateDataObjectForConvertingFields(IDataObject originalDataObject)
        {
            var dataObject = new DataObject(originalDataObject.ObjectTypeName);
            // Skips fields whose value is an ArrayFieldValueList and copies every other field by
            // key.
            foreach (var field in originalDataObject.Fields.Where(@field => !(@field.Value is ArrayFieldValueList)))
            {
                dataObject.SetField(field.Key, field.Value);
            }
            
            return dataObject;
        }
    }
}
