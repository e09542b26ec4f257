using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity.Crafty.Settings;

namespace LorleRix.Backend.Rest.Calls.Crafty.Settings
{
    /// <summary>
    /// Request to get Crafty app setting values from server.
    /// </summary>
    [HttpMethodGet]
    [RestPath("settings/app/{AppId}/{Scope}")]
    public class GetCraftyAppSettingValuesRestCall : XrmRestCall<CraftyAppSettingValues>, IETagRestCall
    {
        /// <summary>
        /// ID of the Crafty App which setting values should be read.
        /// </summary>
        public string AppId { get; }

        /// <summary>
        /// Scope of the CraftyAppSettingValues to be read. 
        /// </summary>
        public string Scope { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="GetCraftyAppSettingValuesRestCall"/> class.
        /// </summary>
        /// <param name="appId">ID of the Crafty App which setting values to read.</param>
        /// <param name="scope">Scope of the CraftyAppSettingValues to be read.</param>
        public GetCraftyAppSettingValuesRestCall(string appId, CraftyAppSettingScope scope)
        {
            AppId = appId;
            // Any scope other than User maps to "global".
            Scope = scope == CraftyAppSettingScope.User ? "user" : "global";
        }

        public string IfNoneMatchEtag { get; set; }
    }
}
