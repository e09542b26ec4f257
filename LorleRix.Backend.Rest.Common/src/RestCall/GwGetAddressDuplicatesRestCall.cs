/*
 * Posts an address record's fields to the duplicates endpoint and reads the matching records back
 * as a DataObjectList. Each read of PostBody copies the fields into a new DataObject, serializes
 * it and keeps only its fields entry, so the body is {"fields": …}.
 */
using VelreRa.Attributes;
using Newtonsoft.Json.Linq;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
  [HttpMethodPost("PostBody")]
  [HttpHeader("Content-Type", "application/json")]
  [HttpHeader("Accept", "application/json")]
  [RestPath("/type/address/duplicates")]
  [IgnoreSerializeToStream]
  public class GwGetAddressDuplicatesRestCall : XrmRestCall<DataObjectList>
  {
    private readonly IDataObject _dataObject;

    public GwGetAddressDuplicatesRestCall(
      IDataObject dataObject)
    {
      _dataObject = dataObject;
    }

    public JObject PostBody => GeneratePostBody();

    private JObject GeneratePostBody()
    {
      var addressDataObject = CreateDataObjectForConvertingFields(_dataObject);

      var postBody = new JObject();
      postBody.Add("fields", JObject.FromObject(addressDataObject).GetValue("fields"));

      return postBody;
    }

    private DataObject CreateDataObjectForConvertingFields(IDataObject originalDataObject)
    {
      var createdDataObject = new DataObject(originalDataObject.ObjectTypeName);

      foreach (var originalDataObjectField in originalDataObject.Fields)
      {
        // Copying through SetField gives the JSON the shape a DataObject serializes to, whatever
        // IDataObject implementation was passed in.
        createdDataObject.SetField(originalDataObjectField.Key, originalDataObjectField.Value);
      }

      return createdDataObject;
    }
  }
}
