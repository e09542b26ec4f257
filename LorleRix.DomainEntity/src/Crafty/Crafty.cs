using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace LorleRix.DomainEntity.Crafty
{
    /// <summary>
    /// The Crafty apps.json of the server (apps, app network, scripting, widget definitions,
    /// configuration, customization).
    /// </summary>
    public class CraftyAppsJson : AppsJson
    {
    }

    /// <summary>
    /// The version of the server's apps.json, so a client can tell whether to fetch it again.
    /// </summary>
    public class CraftyAppsVersion : IETagObject
    {
        public string ETag { get; set; }

        [JsonProperty("version")]
        public string Version { get; set; }

        /// <summary>
        /// When the tenant's customizations were last changed on the server.
        /// </summary>
        [JsonProperty("tenantLastModified")]
        public System.DateTime? TenantLastModified { get; set; }
    }
}

namespace LorleRix.DomainEntity.Crafty.Scripting
{
    /// <summary>
    /// One script module of a bundle: its name, source and the modules it imports.
    /// </summary>
    public class CraftyScript
    {
        public string Name { get; }

        public string Content { get; }

        public IReadOnlyList<string> Imports { get; }

        public CraftyScript(string name, string content, IReadOnlyList<string> imports)
        {
            Name = name;
            Content = content;
            Imports = imports ?? new string[0];
        }
    }

    /// <summary>
    /// The script modules of a Crafty script bundle. Serialised through CraftyScriptBundleConverter.
    /// </summary>
    [JsonConverter(typeof(CraftyScriptBundleConverter))]
    public class CraftyScriptBundle : IReadOnlyList<CraftyScript>, IETagObject
    {
        private readonly List<CraftyScript> _scripts;

        public string ETag { get; set; }

        public CraftyScriptBundle(IEnumerable<CraftyScript> scripts)
        {
            _scripts = scripts.ToList();
        }

        public int Count => _scripts.Count;

        public CraftyScript this[int index] => _scripts[index];

        public IEnumerator<CraftyScript> GetEnumerator()
        {
            return _scripts.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

namespace LorleRix.DomainEntity.Crafty.Settings
{
    /// <summary>
    /// The setting schemas of all Crafty apps, by app id ({"apps": {appId: schema}}).
    /// </summary>
    public class CraftyAppSettingSchemas : IETagObject
    {
        public string ETag { get; set; }

        [JsonProperty("apps")]
        public Dictionary<string, CraftyAppSettingSchema> Apps { get; set; } = new Dictionary<string, CraftyAppSettingSchema>();
    }

    /// <summary>
    /// The settings one app declares, by setting name.
    /// </summary>
    public class CraftyAppSettingSchema
    {
        [JsonProperty("properties")]
        public Dictionary<string, CraftyAppSettingSchemaProperty> Properties { get; set; } = new Dictionary<string, CraftyAppSettingSchemaProperty>();
    }

    /// <summary>
    /// One declared setting: value type (string, integer, float, boolean, color), scope, title,
    /// whether it may be null and its default.
    /// </summary>
    public class CraftyAppSettingSchemaProperty
    {
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("scope")]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public CraftyAppSettingScope Scope { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("nullable")]
        public bool Nullable { get; set; }

        [JsonProperty("default")]
        public object DefaultValue { get; set; }
    }
}
