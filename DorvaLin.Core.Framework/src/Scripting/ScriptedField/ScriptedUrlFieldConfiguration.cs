/*
 * Holds a URL and optional display text for a scripted URL field and copies them to and from a
 * string dictionary under "url" and "displayvalue".
 */
using System.Collections.Generic;
using DorvaLin.Core.Framework.Scripting.Interop;

namespace DorvaLin.Core.Framework.Scripting.ScriptedField
{
    public class ScriptedUrlFieldConfiguration : ScriptSerializableObject
    {
        private const string KEY_URL = "url";
        private const string KEY_DISPLAY_VALUE = "displayvalue";

        public string Url { get; set; }
        public string DisplayValue { get; set; }

        public ScriptedUrlFieldConfiguration()
        {
        }

        /// <summary>
        /// The displayName argument becomes DisplayValue and is serialized under "displayvalue".
        /// </summary>
        public ScriptedUrlFieldConfiguration(string url, string displayName)
        {
            Url = url;
            DisplayValue = displayName;
        }

        protected override void Serialize(IDictionary<string, string> outputValues)
        {
            // Null members write no key, so deserializing this output leaves those properties at
            // their current values.
            if (Url != null)
            {
                outputValues[KEY_URL] = Url;
            }

            if (DisplayValue != null)
            {
                outputValues[KEY_DISPLAY_VALUE] = DisplayValue;
            }
        }

        protected override void Deserialize(IDictionary<string, string> inputValues)
        {
            // Unlike the number configuration, a stored null is copied as is.
            if (inputValues.TryGetValue(KEY_URL, out var url))
            {
                Url = url;
            }

            if (inputValues.TryGetValue(KEY_DISPLAY_VALUE, out var displayValue))
            {
                DisplayValue = displayValue;
            }
        }
    }
}
