/*
 * Saves a sync record with a PUT to type/{ObjectType}/saveandreturnsyncrecord and turns the
 * response into a DataObjectTag. The constructor serializes the record, adds its gguid to the
 * fields, adjusts the permissions member and puts the result with the record's sync permission
 * into Content. The If-Match header carries the record's ETag in quotes. On response, the GUID
 * comes from the body's id, with the record's own GGUID as fallback, and the ETag header value
 * loses its surrounding quotes.
 */
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorleRix.Backend.Http;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("type/{ObjectType}/saveandreturnsyncrecord")]
    [HttpMethodPut("Content")]
    [HttpHeader("Content-Type", "application/json; charset=UTF-8")]
    [HttpHeader("If-Match", "\"{ETag}\"")]
    [QueryFlag("tag-as-recently-used", "TagAsRecentlyUsed")]

    public class GwUpdateSyncDataObjectCall : XrmRestCall<DataObjectTag>
    {
        /// <summary>
        /// ObjectType, ETag and Gguid read through to this record, so they follow its current
        /// values rather than a snapshot.
        /// </summary>
        private IDataObject SyncRecord { get; }

        private string ObjectType => SyncRecord.ObjectTypeName;

        private string ETag => SyncRecord.ETag;

        private string Gguid => SyncRecord.GGUID;

        public bool TagAsRecentlyUsed { get; set; }
        
        public JObject Content { get; set; } = new JObject();

        public GwUpdateSyncDataObjectCall(IDataObject syncRecord)
        {
            SyncRecord = syncRecord;
            var savingDataObject = JObject.FromObject(syncRecord);
            ((JObject)savingDataObject["fields"]).Add(
                new JProperty("gguid", SyncRecord.GGUID));

            // syncRecordPermissions is removed from the data object, and Content separately
            // receives the record's SyncPermission under Permissions.
            savingDataObject.Remove("syncRecordPermissions");
            
            
            var dataObject = syncRecord as ISavingDataObject;
            if (dataObject != null)
            {
                // With exchange sync permissions the permissions member is removed; otherwise it
                // is filled from the record's Permissions only if serialization produced none.
                if (dataObject.ContainsExchangeSyncPermissions)
                {
                    savingDataObject.Remove("permissions");
                }
                else if (!savingDataObject.ContainsKey("permissions"))
                {
                    savingDataObject["permissions"] =
                        JArray.FromObject(dataObject.Permissions);
                }
            }
            
            Content["DataObject"] = savingDataObject;
            Content["Permissions"] = JObject.FromObject(syncRecord.SyncPermission);
        }

        protected override Task ProcessResponseAsync(HttpResponse httpResponse, RestResponse<DataObjectTag> restResponse)
        {
            // Falls back to the record's own GGUID when the body has no parseable id.
            var responseGuid = ReadResponseGuid(httpResponse) ?? (GUID) Gguid;
            var responseEtag = string.Empty;
            // Only a non-empty header value is trimmed of double quotes, matching the quoted form
            // sent in If-Match, so "abc" in quotes becomes abc.
            if (httpResponse.Headers.TryGetFirstValue("ETag", out responseEtag)
                && !string.IsNullOrEmpty(responseEtag))
            {
                responseEtag = responseEtag.Trim('"');    
            }
            
            restResponse.Entity = new DataObjectTag(ObjectType, responseGuid, responseEtag);
            return Task.CompletedTask;
        }


        /// <summary>
        /// Loads the body as JSON and parses its id property as a GUID. A missing, empty or
        /// unparseable id, or any exception while loading, gives null. Disposing the readers also
        /// disposes the response content stream.
        /// </summary>
        private GUID ReadResponseGuid(HttpResponse httpResponse)
        {
            using (var readerContent = new StreamReader(httpResponse.Content, JsonEncoding))
            using (var jsonReader = new JsonTextReader(readerContent))
            {
                try
                {
                    var guidToken = JObject.Load(jsonReader)["id"];
                    var guidStr = guidToken?.Value<string>();
                    GUID guid;
                    return !string.IsNullOrEmpty(guidStr) && GUID.TryParse(guidStr, out guid) ? guid : null;
                }
                catch
                {
                    return null;
                }
            }
        }
    }
}
