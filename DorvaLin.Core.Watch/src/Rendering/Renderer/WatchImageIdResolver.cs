/*
 * Builds image ids from fixed prefixes; for example, app id "abc" gives "app_icon_abc".
 */
using DorvaLin.Core.DSL.Model.Data;

namespace DorvaLin.Core.Watch.Rendering.Renderer
{
    public static class WatchImageIdResolver
    {
        public static string ResolveForApp(string appId)
        {
            return $@"app_icon_{appId}";
        }
        
        public static string ResolveForObjectType(ObjectType objectType)
        {
            return $@"type_icon_{objectType}";
        }
    }
}
