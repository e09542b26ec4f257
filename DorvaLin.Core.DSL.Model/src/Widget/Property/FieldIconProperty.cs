/*
 * Resolves a widget's field icon name into an icon object and reuses earlier results through a
 * cache shared by the whole class. Create accepts only a string value. It takes the app id from a
 * "platform:field/" prefix or from the extended parameters and reads an optional "iconHash" from
 * the widget JSON. It returns null whenever a step lacks the data it needs.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using DorvaLin.Core.Base.Resource.Icons;
using DorvaLin.Core.DSL.Model.Resources;
using DorvaLin.Core.DSL.Model.Widget.Attribute;

namespace DorvaLin.Core.DSL.Model.Widget.Property
{
    [CreateWidgetPropertyUsingMethod("Create", SpecifyExtendedParameters = true)]
    public class FieldIconProperty : AbstractProperty
    {
        internal static FieldIconProperty Create(object propertyValue, WidgetPropertyExtendedParameters extendedParameters)
        {
            // Non-string values, null included, yield no property.
            if (!(propertyValue is string iconName))
            {
                return null;
            }

            var icon = CreateIcon(iconName, extendedParameters);
            if (icon == null)
            {
                return null;
            }

            return new FieldIconProperty(icon);
        }

        static CrossIcon CreateIcon(string iconName, WidgetPropertyExtendedParameters extendedParameters)
        {
            if (string.IsNullOrEmpty(iconName))
            {
                return null;
            }

            string appId;
            const string platformFieldIconNamePrefix = "platform:field/";
            if (iconName.StartsWith(platformFieldIconNamePrefix, System.StringComparison.Ordinal))
            {
                appId = "smartdesign.base"; //The resource bundles are created using their "resource app id."
                // The prefix is stripped, so "platform:field/save" is looked up as "save" under
                // the fixed app id.
                iconName = iconName.Substring(platformFieldIconNamePrefix.Length);
            }
            else
            {
                // Names without the prefix are resolved in the widget's own app; without an app id
                // no icon can be made.
                appId = extendedParameters.InAppId;
                if (string.IsNullOrEmpty(appId))
                {
                    return null;
                }
            }

            var iconHash = extendedParameters.WidgetJObject?["iconHash"]?.Value<string>();
            return CreateIcon(iconName, appId, iconHash);
        }

        static CrossIcon CreateIcon(string iconName, string inAppId, string iconHash)
        {
            if (string.IsNullOrEmpty(iconName) || string.IsNullOrEmpty(inAppId))
            {
                return null;
            }

            // Cache index consists of: AppId + IconName + IconHash
            var cacheKey = inAppId + "_" + iconName + "_" + (iconHash ?? "null");
            // A missing hash is written as "null": app "a", icon "b" and no hash give the key
            // "a_b_null". Keys compare without regard to case, so names that differ only in case
            // share one icon.
            if (!FieldIconCache.TryGetValue(cacheKey, out var cachedIcon))
            {
                cachedIcon = CrossCraftyIcon.CreateFieldIcon(iconHash, inAppId, iconName);
                FieldIconCache[cacheKey] = cachedIcon;
            }

            return cachedIcon;
        }

        /// <summary>
        /// Static, so entries are shared by every instance and live for the whole process; nothing
        /// in this class removes them.
        /// </summary>
        private static readonly Dictionary<string, CrossCraftyIcon> FieldIconCache = 
                                               new Dictionary<string, CrossCraftyIcon>(System.StringComparer.OrdinalIgnoreCase);

        public CrossIcon Icon { get; }

        internal FieldIconProperty(CrossIcon icon) : base(null)
        {
            Icon = icon;
        }
    }
}
