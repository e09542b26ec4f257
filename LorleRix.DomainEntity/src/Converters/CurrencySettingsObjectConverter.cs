/*
 * Converts currency settings to and from a bare JSON array of objects that each hold one
 * CurrencyCode. WriteJson writes one object per available currency, and ReadJson turns such an
 * array back into a read-only list of currency settings.
 */
using System.Linq;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using LorleRix.DomainEntity.Settings;

namespace LorleRix.DomainEntity.Converters
{
    public class CurrencySettingsObjectConverter : EntityConverter<CurrencySettingsObject>
    {
        protected override void WriteJson(JsonWriter writer, CurrencySettingsObject entity, JsonSerializer serializer)
        {
            // There is no wrapping object, because ReadJson loads the input directly with
            // JArray.Load; two currencies are written as
            // [{"CurrencyCode":"EUR"},{"CurrencyCode":"USD"}].
            writer.WriteStartArray();

            foreach (var availableCurrency in entity.AvailableCurrencies)
            {
                writer.WriteStartObject();
                writer.WritePropertyName("CurrencyCode");
                writer.WriteValue(availableCurrency.CurrencyCode);
                writer.WriteEndObject();
            }

            writer.WriteEndArray();

            // Flushes the buffered output to the underlying target once the closing bracket has
            // been written.
            writer.Flush();
        }

        protected override CurrencySettingsObject ReadJson(JsonReader reader, JsonSerializer serializer)
        {
            // Entries without a non-empty CurrencyCode are dropped, so the result may be shorter
            // than the input array.
            var availableCurrencies = JArray.Load(reader, LoadSettings)
                .Select(currencyItem => currencyItem.Value<string>("CurrencyCode"))
                .Where(currencyCode => !string.IsNullOrEmpty(currencyCode))
                .Select(currencyCode => new CurrencySetting {CurrencyCode = currencyCode})
                .ToList()
                .AsReadOnly();

            return new CurrencySettingsObject {AvailableCurrencies = availableCurrencies};
        }
    }
}
