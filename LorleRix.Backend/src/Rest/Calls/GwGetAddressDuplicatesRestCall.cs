/*
 * Describes a POST asking for address records that duplicate a given data object, with a JSON body
 * that holds only that object's fields.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
	[HttpMethodPost(nameof(PostBody))]
	[HttpHeader("Content-Type", "application/json")]
	[HttpHeader("Accept", "application/json")]
	[RestPath("type/address/duplicates")]
	public class GwGetAddressDuplicatesRestCall: XrmRestCall<DataObjectList>
	{
		private readonly IDataObject _dataObject;

		public GwGetAddressDuplicatesRestCall(IDataObject dataObject)
		{
			_dataObject = dataObject;
		}

		public JObject PostBody => GeneratePostBody();

		/// <summary>
		/// The copy is serialized and only its "fields" token is kept in the body. The body is
		/// rebuilt each time PostBody is read.
		/// </summary>
		private JObject GeneratePostBody()
		{
			var dataObject = CreateDataObjectForConvertingFields(_dataObject);

			return new JObject
			{
				{"fields", JObject.FromObject(dataObject).GetValue("fields")}
			};
		}

		private DataObject CreateDataObjectForConvertingFields(IDataObject originalDataObject)
		{
			var dataObject = new DataObject(originalDataObject.ObjectTypeName);

			foreach (var field in originalDataObject.Fields)
			{
				//Allows casting from ObservableDictionary to Dictionary.
				dataObject.SetField(field.Key, field.Value);
			}

			return dataObject;
		}
	}
}
