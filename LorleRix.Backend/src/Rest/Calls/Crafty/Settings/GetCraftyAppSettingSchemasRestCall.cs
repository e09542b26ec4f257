using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity.Crafty.Settings;

namespace LorleRix.Backend.Rest.Calls.Crafty.Settings
{
    /// <summary>
    /// Request to get Crafty app setting schemas from server.
    /// </summary>
    [HttpMethodGet]
    [RestPath("settings/app/list")]
    public class GetCraftyAppSettingSchemasRestCall : XrmRestCall<CraftyAppSettingSchemas>, IETagRestCall
    {
        /// <summary>
        /// ETag from the last fetch, used to skip unchanged schemas.
        /// </summary>
        public string IfNoneMatchEtag { get; set; }
    }
}
