/*
 * Holds an apps payload as raw Json.NET tokens: an array of apps and four object sections, plus
 * the ETag string required by IETagObject.
 */
using VelreRa.Rest;
using Newtonsoft.Json.Linq;

namespace LorleRix.DomainEntity
{
    public class AppsJson : IETagObject
    {
        public string ETag { get; set; }

        public virtual JArray   Apps          { get;set; }
        public virtual JObject  AppNetwork    { get;set; }
        public virtual JObject  Scripting     { get;set; }
        public virtual JObject  Configuration { get;set; }
        public virtual JObject  Customization { get;set; }
    }
}
