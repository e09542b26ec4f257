using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity.Crafty.Settings;

namespace LorleRix.Backend.Rest.Calls.Crafty.Settings
{
    /// <summary>
    /// Request to set Crafty app setting values on server.
    /// </summary>
    [HttpMethodPut("Values")]
    [RestPath("settings/app/{AppId}/{Scope}")]
    [HttpHeader("Content-Type", "application/json; charset=UTF-8")]
    public class SetCraftyAppSettingValuesRestCall : XrmRestCall
    {
        /// <summary>
        /// ID of the Crafty App which setting values should be set.
        /// </summary>
        public string AppId { get; }

        /// <summary>
        /// Scope of the CraftyAppSettingValues to be set.
        /// </summary>
        public string Scope { get; }

        /// <summary>
        /// The values of the Crafty App Settings.
        /// </summary>
        public CraftyAppSettingValues Values { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SetCraftyAppSettingValuesRestCall"/> class.
        /// </summary>
        /// <param name="appId">ID of the Crafty App which setting values should be set.</param>
        /// <param name="scope">Scope of the CraftyAppSettingValues to be set.</param>
        /// <param name="values">The values of the Crafty App Settings which to be written on the server.</param>
        public SetCraftyAppSettingValuesRestCall(string appId, CraftyAppSettingScope scope,
            CraftyAppSettingValues values)
        {
            AppId = appId;
            // Any scope other than User maps to "global". The Values object is the PUT body as it
            // is.
            Scope = scope == CraftyAppSettingScope.User ? "user" : "global";
            Values = values;
        }
    }
}
