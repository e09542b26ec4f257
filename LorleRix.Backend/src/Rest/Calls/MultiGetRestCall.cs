/*
 * Fetches several records of one type in one request by posting their GUIDs as a JSON array of
 * strings to type/{ObjectType}/records.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("type/{ObjectType}/records")]
    [HttpHeader("Content-Type", "application/json")]
    [HttpMethodPost("PostBody")]

    public class MultiGetRestCall : XrmRestCall<DataObjectList>
    {
        public string ObjectType { get; }

        public IEnumerable<GUID> Guids { get; }

        public JArray PostBody => GetPostBody();

        /// <summary>
        /// GUIDs a, b, a passed to the constructor give a two-element array ["a","b"], since
        /// duplicates were already removed there.
        /// </summary>
        private JArray GetPostBody()
        {
            return new JArray(Guids.Select(guid => guid.ToString()));
        }

        public MultiGetRestCall(string objectType, IEnumerable<GUID> guids)
        {
            ObjectType = objectType;
            Guids = guids.Distinct().ToList();
        }
    }
}
