/*
 * Describes a POST that saves a sync record for its object type and returns a tag for the saved
 * record. The body is built once in the constructor: the record's JSON goes under DataObject and
 * its SyncPermission under Permissions. The object type and ETag, by contrast, are read from the
 * record on each access for the path and the quoted If-Match header. A 201 Created also counts as
 * success, and the result is read from the response location rather than from the body.
 */
using System.Collections.Generic;
using System.Net;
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
	[HttpMethodPost(nameof(Content))]
	[HttpHeader("Content-Type", "application/json; charset=UTF-8")]
	[HttpHeader("If-Match", "\"{ETag}\"")]
	[QueryFlag("tag-as-recently-used", nameof(TagAsRecentlyUsed))]
	public class GwCreateSyncDataObjectCall : XrmRestCall<DataObjectTag>
	{
		private IDataObject SyncRecord { get; }

		private string ObjectType => SyncRecord.ObjectTypeName;
		private string ETag => SyncRecord.ETag;
		private string Gguid => SyncRecord.GGUID;

		public bool TagAsRecentlyUsed { get; set; }

		public JObject Content { get; } = new JObject();

		public GwCreateSyncDataObjectCall(IDataObject syncRecord)
		{
			SyncRecord = syncRecord;
			var json = JObject.FromObject(syncRecord);
			// syncRecordPermissions is always dropped. permissions is dropped as well when a
			// saving object reports ContainsExchangeSyncPermissions.
			json.Remove("syncRecordPermissions");

			if (syncRecord is ISavingDataObject savingDataObject && savingDataObject.ContainsExchangeSyncPermissions)
			{
				json.Remove("permissions");
			}

			Content["DataObject"] = json;
			Content["Permissions"] = JObject.FromObject(syncRecord.SyncPermission);
		}

		protected override void AssembleSuccessStatusCodes(HashSet<HttpStatusCode> successStatusCodes)
		{
			base.AssembleSuccessStatusCodes(successStatusCodes);
			successStatusCodes.Add(HttpStatusCode.Created);
		}

		protected override Task ProcessResponseAsync(HttpResponse httpResponse, RestResponse<DataObjectTag> restResponse)
		{
			restResponse.Entity = ReadDataObjectTagFromResponseLocation(httpResponse, ObjectType);

			return Task.CompletedTask;
		}
	}
}
