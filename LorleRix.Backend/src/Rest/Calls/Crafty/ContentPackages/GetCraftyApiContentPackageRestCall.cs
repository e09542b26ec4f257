/*
 * GET of "v6.0/apps/content-package-api" returning StreamWithETag; the settable IfNoneMatchEtag
 * satisfies IETagRestCall.
 */
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;

namespace LorleRix.Backend.Rest.Calls.Crafty.ContentPackages
{
    [HttpMethodGet]
    [RestPath("apps/content-package-api")]
    public class GetCraftyApiContentPackageRestCall : XrmRestCall<StreamWithETag>, IETagRestCall
    {
        public string IfNoneMatchEtag { get; set; }
    }
}
