/*
 * Fetches several records of one type in a single POST to type/{ObjectType}/records, sending their
 * GUIDs as a JSON array of strings.
 */
using VelreRa.Attributes;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    [RestPath("type/{ObjectType}/records"),
     HttpHeader("Content-Type", "application/json"),
     HttpMethodPost("PostBody")]
    public class MultiGetRestCall : XrmRestCall<DataObjectList>
    {
        public string ObjectType { get; }

        public IEnumerable<GUID> Guids { get; }

        public JArray PostBody => GetPostBody();

        private JArray GetPostBody()
        {
            // Each GUID is written through its ToString, not in hexadecimal, and the array is
            // rebuilt on every read.
            return new JArray(Guids.Select(guid => $"{guid}"));
        }

        /// <param name="objectType">The object type name. </param>
        /// <param name="guids">The gguids of the wanted items. Attention collection is deduped! </param>
        public MultiGetRestCall(string objectType, IEnumerable<GUID> guids)
        {
            ObjectType = objectType;
            // Example: guids A, B, A become [A, B], so the array holds two strings; a null
            // argument throws in Distinct.
            Guids = guids.Distinct().ToList();
        }
    }
}
