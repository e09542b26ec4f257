using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using DorvaLin.Core.DSL.Model.InApp.WebApi;
using LorleRix.DomainEntity.Crafty;

namespace DorvaLin.Core.DSL.Model.Definition
{
    /// <summary>
    /// Reads the web API content package from the custom widget definitions: the entry
    /// <code>{ "id": "webApi", "propertyDefinitions": [ { "name": "contentPackageHash", "type": "ETag", "value": "..." } ] }</code>
    /// The first such entry wins; without one the definition holds no hash.
    /// </summary>
    public class WebApiLoader : ISingleDefinitionFromAppsLoader<WebApiDefinition>
    {
        internal const string WebApiWidgetId = "webApi";

        public WebApiDefinition Load(IEnumerable<CraftyAppsJson> craftyAppsJsons)
        {
            var contentPackageHash = craftyAppsJsons
                .Where(appsJson => appsJson?.WidgetDefinitions != null)
                .SelectMany(appsJson => appsJson.WidgetDefinitions.OfType<JObject>())
                .Where(widgetJson => widgetJson.Value<string>("id") == WebApiWidgetId)
                .SelectMany(widgetJson => widgetJson.Value<JArray>("propertyDefinitions")?.OfType<JObject>() ?? Enumerable.Empty<JObject>())
                .Where(propertyJson => propertyJson.Value<string>("name") == "contentPackageHash" && propertyJson.Value<string>("type") == "ETag")
                .Select(propertyJson => propertyJson.Value<string>("value"))
                .FirstOrDefault();

            return new WebApiDefinition(contentPackageHash);
        }
    }
}
