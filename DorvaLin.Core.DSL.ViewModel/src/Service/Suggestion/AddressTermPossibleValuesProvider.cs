/*
 * Supplies the selectable address terms and letter values for a country code. It downloads them
 * from the backend and caches them in a session-aware cache keyed by upper-case code. Each request
 * first makes sure entries for both the country and the login language are cached, serialising
 * downloads with a single-slot semaphore. The lookup prefers the country entry when it has any
 * values, falls back to the login-language entry, and otherwise returns null. Backend failures
 * leave a key uncached, so a later request tries the download again.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Backend.Caching;
using LorleRix.Backend;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Resource;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema;

namespace DorvaLin.Core.DSL.ViewModel.Service.Suggestion
{
    public class AddressTermPossibleValuesProvider : IAddressTermPossibleValuesProvider
    {
        private readonly SessionAwareKeyValueCache<string, AddressTermSettingsPossibleValuesHolder> _addressTermSettingsPossibleValuesCache;
        private readonly IBackend _backend;
        /// <summary>
        /// Recomputed on each access and upper-cased so it matches the cache keys written for
        /// country codes.
        /// </summary>
        private string LoginLanguage => BackendLanguageResolver.Current.Language.ToUpper();
        /// <summary>
        /// A count of one lets only one caller at a time check and fill the cache, so concurrent
        /// requests do not download the same key twice.
        /// </summary>
        private readonly SemaphoreSlim _downloadLock = new SemaphoreSlim(1);

        public AddressTermPossibleValuesProvider(SessionAwareKeyValueCache<string, AddressTermSettingsPossibleValuesHolder> addressTermSettingsCache, IBackend backend)
        {
            _addressTermSettingsPossibleValuesCache = addressTermSettingsCache;
            _backend = backend;
        }

        public async Task<AddressTermSettingsPossibleValuesHolder> GetPossibleValues(string countryCode)
        {
            // Upper-casing makes lookups case-insensitive; a null code throws here.
            countryCode = countryCode.ToUpper();
            await EnsureAddressTermSettingsCached(countryCode);

            // The entry can be missing when the backend was unavailable during the download
            // attempt.
            if (_addressTermSettingsPossibleValuesCache.TryGetValue(countryCode, out var possibleValues))
            {
                // An entry whose lists are both empty counts as having no data and falls back to
                // the login language.
                if (possibleValues.AddressLetterPossibleValues.Any() || possibleValues.AddressTermPossibleValues.Any())
                {
                    return possibleValues;
                }
            }

            if (_addressTermSettingsPossibleValuesCache.TryGetValue(LoginLanguage, out var possibleValuesOfUser))
            {
                return possibleValuesOfUser;
            }

            return null;
        }

        private async Task EnsureAddressTermSettingsCached(string countryCode)
        {
            try
            {
                await _downloadLock.WaitAsync();
                await EnsureAddressTermSettingsCachedFor(countryCode);
                // When the country code equals the login language, this second call finds the key
                // already cached and returns immediately.
                await EnsureAddressTermSettingsCachedFor(LoginLanguage);
            }
            finally
            {
                _downloadLock.Release();
            }
        }

        private async Task EnsureAddressTermSettingsCachedFor(string countryCode)
        {
            // The check runs under the lock, so a key another caller has just cached is not
            // fetched again.
            if (_addressTermSettingsPossibleValuesCache.ContainsKey(countryCode))
                return;

            try
            {
                // Only BackendException is caught; any other exception propagates and releases the
                // lock through the outer finally.
                var addressTermSettings = await _backend.GetLocalizedAddressTermSettings(countryCode);
                CacheAddressTermSettings(countryCode, addressTermSettings);
            }
            catch (BackendException)
            {
                // Nothing to do if backend not available
            }
        }

        private void CacheAddressTermSettings(string countryCode, AddressTermSettings addressTermSettings)
        {
            _addressTermSettingsPossibleValuesCache[countryCode] = new AddressTermSettingsPossibleValuesHolder(
                CreatePossibleValues(addressTermSettings.Terms),
                CreatePossibleValues(addressTermSettings.Letters));
        }

        private SelectionValueListFieldType.PossibleValues CreatePossibleValues(IEnumerable<string> values)
        {
            return new SelectionValueListFieldType.PossibleValues(values.Select(value => new SelectionValueListFieldType.PossibleValue(value)));
        }
    }

    /// <summary>
    /// Immutable pair of choices for one cached key. The constructor takes terms first and letters
    /// second, and both have the same type, so swapping the arguments would not be caught by the
    /// compiler.
    /// </summary>
    public class AddressTermSettingsPossibleValuesHolder
    {
        public AddressTermSettingsPossibleValuesHolder(
            SelectionValueListFieldType.PossibleValues addressTermPossibleValues,
            SelectionValueListFieldType.PossibleValues addressLetterPossibleValues)
        {
            AddressTermPossibleValues = addressTermPossibleValues;
            AddressLetterPossibleValues = addressLetterPossibleValues;
        }

        public SelectionValueListFieldType.PossibleValues AddressTermPossibleValues { get; }
        public SelectionValueListFieldType.PossibleValues AddressLetterPossibleValues { get; }
    }
}
