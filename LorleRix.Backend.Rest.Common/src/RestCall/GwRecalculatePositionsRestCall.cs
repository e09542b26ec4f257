using System.Linq;
using VelreRa.Attributes;
using Newtonsoft.Json.Linq;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    /// <summary>
    /// PUT of the current positions plus the changed field and its new value; the If-Match header
    /// carries the ETag taken from the first position.
    /// </summary>
    [RestPath("type/gwopportunitypos/recalculatevalues"),
     HttpMethodPut("PutBody"),
     HttpHeader("Content-Type", "application/json"),
     HttpHeader("If-Match", "\"{ETag}\"")]
    public class GwRecalculatePositionsRestCall : XrmRestCall<DataObjectList>
    {
        /// <summary>
        /// Per instance, so each call sends the If-Match header of its own positions; a null or
        /// empty list leaves it unset.
        /// </summary>
        public string ETag { get; set; }

        public JObject PutBody { get; } = new JObject();

        public GwRecalculatePositionsRestCall(IDataObjectList opportunityPositions, decimal newValue, FieldName changedField, GUID addressGuid)
        {
            // Objects is only read when the list is not null.
            if (opportunityPositions != null && opportunityPositions.Objects.Any())
            {
                ETag = opportunityPositions.Objects.First().ETag;
            }

            if (addressGuid != null)
            {
                PutBody["addressGuid"] = new JValue((string)addressGuid);
            }

            PutBody["changedFieldName"] = new JValue((string)changedField);
            PutBody["newfieldValue"] = new JValue(newValue);
            // The whole position list is sent as given, so the server sees every position, not
            // just the changed one.
            PutBody["positions"] = JArray.FromObject(opportunityPositions);
        }       
    }
}
