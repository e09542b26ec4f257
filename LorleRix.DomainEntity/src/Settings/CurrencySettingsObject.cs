/*
 * Holds the available currencies together with an ETag, and uses CurrencySettingsObjectConverter
 * for JSON handling.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Newtonsoft.Json;
using LorleRix.DomainEntity.Converters;

namespace LorleRix.DomainEntity.Settings
{
    [JsonConverter(typeof(CurrencySettingsObjectConverter))]
    public class CurrencySettingsObject : IETagObject
    {
        public const string MetaDataType = "CurrencySettings";

        public string ETag { get; set; }

        /// <summary>
        /// It has no initializer, so it stays null until code inside the assembly sets it.
        /// </summary>
        [UsedImplicitly]
        public IReadOnlyCollection<CurrencySetting> AvailableCurrencies { get; internal set; }
    }
}
