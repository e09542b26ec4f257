using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity.Crafty.Settings;

namespace LorleRix.Backend.Rest.Calls.Crafty.Settings
{
    /// <summary>
    /// Reads the effective values for an app. No scope is given in the path.
    /// </summary>
    [HttpMethodGet]
    [RestPath("settings/app/{AppId}")]
    public class GetEffectiveCraftyAppSettingValuesRestCall : XrmRestCall<CraftyAppSettingValues>, IETagRestCall
    {
        /// <summary>
        /// ID of the CraftyApp which setting values should be read.
        /// </summary>
        public string AppId { get; }
        /// <summary>
        /// Initializes a new instance of the <see cref="GetEffectiveCraftyAppSettingValuesRestCall"/> class.
        /// </summary>
        /// <param name="appId">ID of the CraftyApp which setting values to read.</param>
        public GetEffectiveCraftyAppSettingValuesRestCall(string appId)
        {
            AppId = appId;
        }

        public string IfNoneMatchEtag { get; set; }
    }
}
