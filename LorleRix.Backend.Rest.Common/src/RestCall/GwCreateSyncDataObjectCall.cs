/*
 * Saves a sync record by POSTing JSON to the type's saveandreturnsyncrecord endpoint, with the
 * record's ETag in a quoted if-match header. The constructor builds Content once. After a success
 * reply, ProcessResponseAsync reads the new Guid and ETag from the response headers into a
 * DataObjectTag.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using VelreRa.Attributes;
using VelreRa.Http;
using VelreRa.Rest;
using Newtonsoft.Json.Linq;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
  [HttpHeader("if-match", "\"{ETag}\"")]
  [RestPath("type/{ObjectType}/saveandreturnsyncrecord")]
  [HttpMethodPost("Content")]
  [HttpHeader("Content-Type", "application/json; charset=UTF-8")]
  public class GwCreateSyncDataObjectCall : XrmRestCall<DataObjectTag>
  {
    private IDataObject SyncRecord { get; }

    private string ObjectType => SyncRecord.ObjectTypeName;

    private string ETag => SyncRecord.ETag;

    private string Gguid => SyncRecord.GGUID;

    public JObject Content { get; } = new JObject();

    public GwCreateSyncDataObjectCall(IDataObject syncRecord)
    {
      SyncRecord = syncRecord;

      var dataObject = JObject.FromObject(syncRecord);
      // Permission entries are removed from the serialized record, so permissions travel only
      // under Permissions, which is taken from SyncPermission.
      dataObject.Remove("syncRecordPermissions");
      dataObject.Remove("permissions");
      Content["DataObject"] = dataObject;
      Content["Permissions"] = JObject.FromObject(syncRecord.SyncPermission);
    }

    protected override void AssembleSuccessStatusCodes(HashSet<HttpStatusCode> successStatusCodes)
    {
      base.AssembleSuccessStatusCodes(successStatusCodes);
      // Created is added to the base codes so that a 201 reply counts as success.
      successStatusCodes.Add(HttpStatusCode.Created);
    }

    protected override Task ProcessResponseAsync(HttpResponse httpResponse, RestResponse<DataObjectTag> restResponse)
    {
      var locationHeaderString = httpResponse.Headers["Location"];
      var locationSplitArray = locationHeaderString.Split('/');
      // The Guid is the last path segment of Location, so ".../address/ABC" gives "ABC".
      var gguid = locationSplitArray.Last();

      string etag;
      if (httpResponse.Headers.TryGetValue("ETag", out etag))
      {
        if (!string.IsNullOrEmpty(etag))
        {
          // Surrounding quotes are stripped from the ETag. If the header is missing, etag stays
          // null in the returned tag.
          etag = etag.Trim('"');
        }
      }
      
      restResponse.Entity = new DataObjectTag(ObjectType, new GUID(gguid), etag);
      return Task.FromResult(true);
    }
  }
}
