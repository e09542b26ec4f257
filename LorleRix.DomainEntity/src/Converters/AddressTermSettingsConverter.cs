/*
 * Reads AddressTermSettings from a JSON object whose "terms" and "letters" sub-objects hold
 * strings under the keys "m", "w" and, for letters only, "mw". The values are collected in that
 * key order, and blank ones are dropped.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;

namespace LorleRix.DomainEntity.Converters
{
    public class AddressTermSettingsConverter : EntityConverter<AddressTermSettings>
    {
        protected override AddressTermSettings ReadJson(JsonReader reader, JsonSerializer serializer)
        {
            var jObject = JObject.Load(reader, LoadSettings);
            var terms = jObject["terms"];
            var termsMale = terms["m"]?.Value<string>();
            var termsFemale = terms["w"]?.Value<string>();

            var letters = jObject["letters"];
            var lettersMale = letters["m"]?.Value<string>();
            var lettersFemale = letters["w"]?.Value<string>();
            var lettersNeutral = letters["mw"]?.Value<string>();

            return new AddressTermSettings(
                GetAsList(termsMale, termsFemale),
                GetAsList(lettersMale, lettersFemale, lettersNeutral));
        }

        /// <summary>
        /// Null or empty entries are removed, so positions shift: with no "m" term, the "w" term
        /// lands at index 0.
        /// </summary>
        private List<string> GetAsList(params string[] items)
        {
            return new List<string>(items.Where(i => !string.IsNullOrEmpty(i)));
        }
    }
}
