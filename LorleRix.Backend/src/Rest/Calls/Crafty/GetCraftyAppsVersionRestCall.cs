using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity.Crafty;

namespace LorleRix.Backend.Rest.Calls.Crafty
{
    /// <summary>
    /// Request to get version of Crafty apps to check whether it changed since last fetch.
    /// </summary>
    [HttpMethodGet]
    [RestPath("apps/version")]
    public class GetCraftyAppsVersionRestCall : XrmRestCall<CraftyAppsVersion>, IETagRestCall
    {
        /// <summary>
        /// ETag from the last fetch, used to check whether the app set changed.
        /// </summary>
        public string IfNoneMatchEtag { get; set; }
    }
}
