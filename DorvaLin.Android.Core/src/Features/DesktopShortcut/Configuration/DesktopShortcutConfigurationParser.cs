/*
 * Builds a DesktopShortcutConfiguration from a JSON string using Org.Json. ParseConfigurationJson
 * reads the "type" and "app" blocks through ParseConfigurationBlock. That method reads the block
 * title and hands the block to ParseItems, which turns each array entry into an item through
 * ParseConfigurationItem and ParseColor. Missing optional parts fall back to defaults instead of
 * throwing: a missing block becomes an empty block, and a missing title or empty message becomes
 * "". A malformed top-level JSON string still throws.
 */
using System.Collections.Generic;
using System.Linq;
using Org.Json;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common;

namespace DorvaLin.Android.Core.Features.DesktopShortcut.Configuration
{
    public static class DesktopShortcutConfigurationParser
    {
        private const string EMPTY_MESSAGE = "emptyMessage";
        private const string HEADERCOLOR = "headerColor";

        private const string APPS_BLOCK = "app";
        private const string TYPES_BLOCK = "type";
        
        private const string TITLE = "title";
        private const string ITEMS = "items";
        
        private const string BACKGROUNDCOLOR = "background";

        private const string ICON_PATH = "icon";
        private const string CAPTION = "caption";
        private const string COMMAND = "command";

        public static DesktopShortcutConfiguration ParseConfigurationJson(string toParse)
        {
            // Null or empty input yields a null configuration rather than an empty one; the widget
            // providers handle this with null-conditional access.
            if (string.IsNullOrEmpty(toParse))
            {
                return null;
            }

            // The JSONObject constructor throws JSONException on malformed text, and nothing in
            // this method catches it.
            var configurationJson = new JSONObject(toParse);
            var types = ParseConfigurationBlock(configurationJson, TYPES_BLOCK);
            var apps = ParseConfigurationBlock(configurationJson, APPS_BLOCK);

            string emptyMessage;

            try
            {
                emptyMessage = configurationJson.GetString(EMPTY_MESSAGE);
            }
            catch
            {
                emptyMessage = "";
            }

            int headerColor;

            try
            {
                // A missing key or a non-hex value lands in the catch, so the header falls back to
                // the resource color.
                headerColor = ParseColor(configurationJson.GetString(HEADERCOLOR));
            }
            catch
            {
                headerColor = ParseColor(Colors.PhoneNavigationBarBackgroundGW.GetHex());
            }
            
            return new DesktopShortcutConfiguration(apps, types, emptyMessage, headerColor);
        }

        private static DesktopShortcutBlockConfiguration ParseConfigurationBlock(JSONObject json, string configurationBlockName)
        {
            JSONObject configurationBlockJson;
            try
            {
                // GetJSONObject throws when the key is absent or is not an object, which produces
                // a block with an empty title and no items.
                configurationBlockJson = json.GetJSONObject(configurationBlockName);
            }
            catch
            {
                return new DesktopShortcutBlockConfiguration("", new DesktopShortcutConfigurationItem[0]);
            }

            string title;
            try
            {
                title = configurationBlockJson.GetString(TITLE);
            }
            catch
            {
                title = "";
            }
            
            var items = ParseItems(configurationBlockJson);
            
            return new DesktopShortcutBlockConfiguration(title, items);
        }

        private static DesktopShortcutConfigurationItem[] ParseItems(JSONObject json)
        {
            JSONArray items;
            try
            {
                items = json.GetJSONArray(ITEMS);
            }
            catch
            {
                // A block without an "items" array yields null, not an empty array, so consumers
                // of Items must accept null.
                return null;
            }
            
            var item = new List<DesktopShortcutConfigurationItem>();
            for (int i = 0; i < items.Length(); ++i)
            {
                DesktopShortcutConfigurationItem toAdd;
                try
                {
                    // The cast fails on non-object entries, and ParseConfigurationItem throws on
                    // missing keys or a bad color; either way only that entry is skipped.
                    toAdd = ParseConfigurationItem((JSONObject)items.Get(i));
                }
                catch
                {
                    continue;
                }
                
                // Entries whose caption, command or icon is blank are dropped. The background
                // needs no check because ParseColor has already thrown for a bad value.
                if (!string.IsNullOrWhiteSpace(toAdd.Caption) && !string.IsNullOrWhiteSpace(toAdd.Command) &&
                    !string.IsNullOrWhiteSpace(toAdd.IconPath))
                {
                    item.Add(toAdd);
                }
            }
            
            return item.ToArray();
        }

        private static DesktopShortcutConfigurationItem ParseConfigurationItem(JSONObject itemJson)
        {
            return new DesktopShortcutConfigurationItem(itemJson.GetString(ICON_PATH),
                ParseColor(itemJson.GetString(BACKGROUNDCOLOR)),
                itemJson.GetString(CAPTION),
                itemJson.GetString(COMMAND));
        }

        /// <summary>
        /// "#" is stripped and the rest is read as hex. For example, "#FF000000" becomes
        /// "FF000000", which HexNumber parsing accepts as -16777216, so full ARGB values with the
        /// top bit set fit into an int.
        /// </summary>
        private static int ParseColor(string colorString)
        {
            return int.Parse(colorString.Replace("#", ""), System.Globalization.NumberStyles.HexNumber);
        }
    }
}
