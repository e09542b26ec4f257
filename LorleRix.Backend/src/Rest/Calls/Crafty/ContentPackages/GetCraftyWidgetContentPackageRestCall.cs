/*
 * GET of a widget's content package as a StreamWithETag, with an IfNoneMatchEtag the caller may
 * set.
 */
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;

namespace LorleRix.Backend.Rest.Calls.Crafty.ContentPackages
{
    [HttpMethodGet]
    [RestPath("apps/content-package/{AppId}/{WidgetId}")]
    public class GetCraftyWidgetContentPackageRestCall : XrmRestCall<StreamWithETag>, IETagRestCall
    {
        public string IfNoneMatchEtag { get; set; }

        /// <summary>
        /// These fill the path placeholders; for example, "a" and "w" give
        /// "v6.0/apps/content-package/a/w".
        /// </summary>
        public string AppId { get; }
        public string WidgetId { get; }

        public GetCraftyWidgetContentPackageRestCall(string appId, string widgetId)
        {
            AppId = appId;
            WidgetId = widgetId;
        }
    }
}
