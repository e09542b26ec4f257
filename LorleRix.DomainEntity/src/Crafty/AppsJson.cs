/*
 * Carries an app configuration payload as raw Json.NET tokens, one JArray or JObject per section,
 * plus an ETag for IETagObject; nothing here parses or checks the sections.
 */
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json.Linq;

namespace LorleRix.DomainEntity.Crafty
{

    public class AppsJson : IETagObject
    {
        public string ETag { get; set; }
        public virtual JArray Apps { get; set; }
        public virtual JObject AppNetwork { get; set; }
        public virtual JObject Scripting { get; set; }
        public virtual JArray WidgetDefinitions { get; set; }
        public virtual JObject Configuration { get; set; }
        public virtual JObject Customization { get; set; }
    }
}
