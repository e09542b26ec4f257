/*
 * Builds a list of countries pairing ISO codes with display names and answers lookups in both
 * directions. The session-aware lazy value invokes the factory, which prefers the country map from
 * the session's server settings and falls back to the resource class only when that map is null.
 * Entries are sorted by name and indexed into two dictionaries.
 */
namespace DorvaLin.Core.Base {
    using Backend.Caching;
    using Resource.Countries;
    using Session;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    public class CountryRepository : ICountryRepository
    {
        public IEnumerable<CountryEntry> Countries => _countryInfos.Value.Countries;

        private readonly SessionAwareLazy<CountryInfos> _countryInfos;
        private readonly ISession _session;

        public CountryRepository(ISessionAwareCacheManager sessionAwareCacheManager, ISession session)
        {
            this._session = session;
            this._countryInfos = new SessionAwareLazy<CountryInfos>(sessionAwareCacheManager, CreateCountryInfo);
        }

        private CountryInfos CreateCountryInfo()
        {
            var countriesFromServer = CreateCountryInfosFromServerSetting();
            if (countriesFromServer != null)
            {
                return countriesFromServer;
            }

            // Only the per-code properties are strings, so ResourceManager and Culture drop out;
            // each property name becomes the ISO code, and GetString without a culture reads the
            // current UI culture.
            var countries = typeof(CountryNames)
                .GetTypeInfo()
                .DeclaredProperties
                .Where(propertyInfo => propertyInfo.PropertyType == typeof(string))
                .Select(propertyInfo => propertyInfo.Name)
                .Select(isoCode => new CountryEntry(isoCode, CountryNames.ResourceManager.GetString(isoCode)));

            return new CountryInfos(countries);
        }

        public bool TryGetCountryNameFromIsoCode(string isoCode, out string countryName)
        {
            return _countryInfos.Value.IsoToNameDict.TryGetValue(isoCode, out countryName);
        }

        public bool TryGetIsoCodeFromCountryName(string countryName, out string isoCode)
        {
            return _countryInfos.Value.NameToIsoDict.TryGetValue(countryName, out isoCode);
        }

        private CountryInfos CreateCountryInfosFromServerSetting()
        {
            var serverSettings = _session.Settings.Countries;
            // Only null triggers the resource fallback; an empty server map yields an empty
            // country list.
            if (serverSettings == null)
            {
                return null;
            }

            var countryEntries = serverSettings.Select(country => new CountryEntry(country.Key, country.Value));

            return new CountryInfos(countryEntries);
        }

        private class CountryInfos
        {
            public readonly IReadOnlyCollection<CountryEntry> Countries;
            /// <summary>
            /// Ordinal ignore-case lookup, so "de" finds an entry stored as "DE".
            /// </summary>
            public readonly IDictionary<string, string> IsoToNameDict = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            public readonly IDictionary<string, string> NameToIsoDict = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);

            public CountryInfos(IEnumerable<CountryEntry> countryEntries)
            {
                // ToList runs the deferred Select once, so later enumeration does not repeat
                // resource lookups.
                Countries = countryEntries.OrderBy(countryEntry => countryEntry.Name, StringComparer.CurrentCultureIgnoreCase).ToList();

                foreach (var countryEntry in Countries)
                {
                    // Indexer assignment lets duplicate keys overwrite instead of throwing; the
                    // entry later in name order wins.
                    IsoToNameDict[countryEntry.IsoCode] = countryEntry.Name;
                    NameToIsoDict[countryEntry.Name] = countryEntry.IsoCode;
                }
            }
        }
    }
}
