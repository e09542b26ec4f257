/*
 * Takes the customization from the first app JSON that has one and builds a
 * CustomizationDefinition from its header color, hero images and logo. Each image is read by
 * LoadImage, which gives null for a missing object or a missing or empty file name.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.Model.InApp.Customization;
using LorleRix.DomainEntity.Crafty;

namespace DorvaLin.Core.DSL.Model.Definition
{
    /// <summary>
    /// Reads the first customization section:
    /// <code>{ "headerColor": "#112233", "heroImages": [ { "fileName": "...", "hash": "..." } ], "logo": { "fileName": "...", "hash": "..." } }</code>
    /// Without one, nothing is customized and the result is null.
    /// </summary>
    public class CustomizationLoader : ISingleDefinitionFromAppsLoader<ICustomizationDefinition>
    {
        public ICustomizationDefinition Load(IEnumerable<CraftyAppsJson> craftyAppsJsons)
        {
            // Null app entries are passed over. When several apps carry a customization, the
            // earliest one in the sequence is used and the others are ignored.
            var customizationJson = craftyAppsJsons.Select(appsJson => appsJson?.Customization).FirstOrDefault(json => json != null);
            if (customizationJson == null)
            {
                return null;
            }

            return new CustomizationDefinition
            {
                HeaderColor = Color.TryParse(customizationJson.Value<string>("headerColor"), out var headerColor) ? headerColor : (Color?) null,
                HeroImages = customizationJson.Value<JArray>("heroImages")?.OfType<JObject>().Select(LoadImage).Where(image => image != null).ToArray(),
                Logo = LoadImage(customizationJson.Value<JObject>("logo"))
            };
        }

        private static LoginCustomImageInfo LoadImage(JObject imageJson)
        {
            var fileName = imageJson?.Value<string>("fileName");
            return string.IsNullOrEmpty(fileName) ? null : new LoginCustomImageInfo(fileName, imageJson.Value<string>("hash"));
        }
    }
}
