using System.Linq;
using Newtonsoft.Json.Linq;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("type/gwopportunitypos/recalculatevalues")]
    [HttpMethodPut("PutBody")]
    [HttpHeader("Content-Type", "application/json")]
    [HttpHeader("If-Match", "\"{ETag}\"")]
    public class RecalculatePositionsRestCall : XrmRestCall<DataObjectList>
    {
        /// <summary>
        /// Per instance, so each call sends the If-Match header of its own positions.
        /// </summary>
        public string ETag { get; set; }

        public JObject PutBody { get; } = new JObject();

        public RecalculatePositionsRestCall(IDataObjectList opportunityPositions, decimal newValue, FieldName changedField, GUID addressGuid)
        {
            if (opportunityPositions != null && opportunityPositions.Objects.Any())
            {
                // The If-Match tag comes only from the first position; when the list is empty or
                // null, the tag stays unset.
                ETag = opportunityPositions.Objects.First().ETag;
            }

            if (addressGuid != null)
            {
                PutBody["addressGuid"] = new JValue((string)addressGuid);
            }

            PutBody["changedFieldName"] = new JValue((string)changedField);
            PutBody["newfieldValue"] = new JValue(newValue);
            // JArray.FromObject throws on a null list, so a null position list fails here.
            PutBody["positions"] = JArray.FromObject(opportunityPositions);
        }
    }
}
