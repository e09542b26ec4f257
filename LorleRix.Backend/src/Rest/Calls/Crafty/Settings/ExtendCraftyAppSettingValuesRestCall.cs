using System.Collections.Generic;

using System.Linq;
using Newtonsoft.Json.Linq;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity.Crafty.Settings;

namespace LorleRix.Backend.Rest.Calls.Crafty.Settings
{
    /// <summary>
    /// Request to extend Crafty app setting values on server, does not overwrite existing values.
    /// </summary>
    [HttpMethodPost("Body")]
    [RestPath("settings/app/{AppId}/{Scope}")]
    [HttpHeader("Content-Type", "application/json; charset=UTF-8")]
    public class ExtendCraftyAppSettingValuesRestCall : XrmRestCall
    {
        /// <summary>
        /// ID of the Crafty App which setting values should be extended.
        /// </summary>
        public string AppId { get; }

        /// <summary>
        /// Scope of the CraftyAppSettingValues to be set.
        /// </summary>
        public string Scope { get; }

        /// <summary>
        /// Body of the request: the values of the Crafty App Settings.
        /// </summary>
        public JObject Body { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ExtendCraftyAppSettingValuesRestCall"/> class.
        /// </summary>
        /// <param name="appId">ID of the Crafty App which setting values should be extended.</param>
        /// <param name="scope">Scope of the CraftyAppSettingValues to be extended.</param>
        /// <param name="values">The values of the Crafty App Settings which should be set on the server, if they don't exists.</param>
        /// <param name="propertiesToRemove">Properties which should be reseted.</param>
        public ExtendCraftyAppSettingValuesRestCall(string appId, CraftyAppSettingScope scope,
            CraftyAppSettingValues values, IReadOnlyCollection<string> propertiesToRemove)
        {
            AppId = appId;
            // Any scope other than User maps to "global".
            Scope = scope == CraftyAppSettingScope.User ? "user" : "global";

            // The given values are serialized as the top-level object, and removedProperties is
            // added only when it has entries.
            var jObject = JObject.FromObject(values);

            if (propertiesToRemove != null && propertiesToRemove.Any())
            {
                // These properties are reset on the server, while existing values are otherwise
                // kept.
                jObject["removedProperties"] = JArray.FromObject(propertiesToRemove);
            }

            Body = jObject;
        }
    }
}
