/*
 * Saves one sync record with a PUT and returns only the tag of the stored object. The constructor
 * serializes the record, copies its GGUID into the "fields" object and drops both permission
 * properties. It then sends the record's SyncPermission separately under "Permissions". The path
 * type and If-Match value are read from the same record through private properties.
 */
using VelreRa.Attributes;
using VelreRa.Http;
using VelreRa.Rest;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    [RestPath("type/{ObjectType}/saveandreturnsyncrecord"),
     HttpMethodPut("Content"),
     HttpHeader("Content-Type", "application/json; charset=UTF-8"),
     HttpHeader("if-match", "\"{ETag}\"")]
    public class GwUpdataSyncDataObjectCall : XrmRestCall<DataObjectTag>
    {
        public JObject Content { get; set; } = new JObject();

        private IDataObject SyncRecord { get; }

        private string ObjectType => SyncRecord.ObjectTypeName;

        private string ETag => SyncRecord.ETag;

        private string Gguid => SyncRecord.GGUID;

        public GwUpdataSyncDataObjectCall(IDataObject syncRecord)
        {
            SyncRecord = syncRecord;

            var jsonObject = JObject.FromObject(syncRecord);
            // If the serialized record has no "fields" object, this cast or the Add below throws.
            var dataObject = (JObject)jsonObject["fields"];
            // JObject.Add throws if "fields" already holds a "gguid" property.
            dataObject.Add("gguid", syncRecord.GGUID);
            jsonObject.Remove("syncRecordPermissions");
            jsonObject.Remove("permissions");
            Content["DataObject"] = jsonObject;
            Content["Permissions"] = JObject.FromObject(syncRecord.SyncPermission);
        }

        protected override async Task ProcessResponseAsync(HttpResponse httpResponse, RestResponse<DataObjectTag> restResponse)
        {
            // The full response object is deserialized, but only its type name, GGUID and ETag are
            // kept.
            var dataObject = await DeSerializeAsync<DataObject>(httpResponse.Content);
            restResponse.Entity = new DataObjectTag(dataObject.ObjectTypeName, dataObject.GGUID, dataObject.ETag);
        }

    }
}
