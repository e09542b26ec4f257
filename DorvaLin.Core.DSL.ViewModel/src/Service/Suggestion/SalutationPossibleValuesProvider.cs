/*
 * Looks up salutation suggestions per country code, downloading them from the backend on first use
 * and keeping them in a session-aware cache keyed by upper-cased country code or login language.
 * GetPossibleValues first makes sure both the requested country and the current login language are
 * cached, then tries the country entries, then the login-language entries, then returns empty
 * lists. Within a set of entries, the one whose preferred value matches wins, otherwise the entry
 * without a preferred value. Downloads run one at a time behind a single semaphore.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Backend.Caching;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.DSL.ViewModel.Service.Suggestion
{
	public class SalutationPossibleValuesProvider : ISalutationPossibleValuesProvider
	{
		private readonly SessionAwareKeyValueCache<string, SalutationPossibleValues[]> _salutationsPossibleValuesCache;
		private readonly IBackend _backend;

		/// <summary>
		/// Upper-cased so it follows the same key format as the country codes stored in the same
		/// cache.
		/// </summary>
		private string LoginLanguage => BackendLanguageResolver.Current.Language.ToUpperInvariant();

		/// <summary>
		/// Held across both check-and-download steps, so two concurrent callers do not fetch the
		/// same key twice.
		/// </summary>
		private readonly SemaphoreSlim _downloadLock = new SemaphoreSlim(1);

		public SalutationPossibleValuesProvider(
			SessionAwareKeyValueCache<string, SalutationPossibleValues[]> salutationsCache,
			IBackend backend)
		{
			_salutationsPossibleValuesCache = salutationsCache;
			_backend = backend;
		}

		public async Task<SalutationPossibleValues> GetPossibleValues(string countryCode, string preferredValue = null)
		{
			// Keys are stored upper-case, so "de" and "DE" hit the same cache entry.
			countryCode = countryCode.ToUpperInvariant();

			await EnsurePossibleValuesAreCached(countryCode);

			if (_salutationsPossibleValuesCache.TryGetValue(countryCode, out var possibleValues))
			{
				if (TryGetPossibleValuesByPreferredValue(preferredValue, possibleValues, out var specificSalutation))
				{
					// A country entry with both lists empty is skipped in favour of the
					// login-language entries, while the login-language match below is returned
					// even if empty.
					if (specificSalutation.AddressLetterPossibleValues.Any() || specificSalutation.AddressTermPossibleValues.Any())
						return specificSalutation;
				}
			}

			if (_salutationsPossibleValuesCache.TryGetValue(LoginLanguage, out var defaultPossibleValues))
			{
				if (TryGetPossibleValuesByPreferredValue(preferredValue, defaultPossibleValues, out var defaultSalutation))
					return defaultSalutation;
			}

			return new SalutationPossibleValues(PossibleValues.Empty, PossibleValues.Empty);
		}

		private async Task EnsurePossibleValuesAreCached(string countryCode)
		{
			await _downloadLock.WaitAsync();
			try
			{
				// Ensure country code is cached
				await EnsurePossibleValuesCachedFor(countryCode);

				// Ensure login language is cached
				await EnsurePossibleValuesCachedFor(LoginLanguage);
			}
			finally
			{
				_downloadLock.Release();
			}
		}

		private async Task EnsurePossibleValuesCachedFor(string countryCode)
		{
			// A backend failure leaves the key uncached, so the download is retried on the next
			// call; a null collection caches an empty array and is not retried.
			if (_salutationsPossibleValuesCache.ContainsKey(countryCode))
				return;

			try
			{
				var salutations = await _backend.GetSalutationsForCountry(countryCode);
				CachePossibleValues(countryCode, salutations);
			}
			catch (BackendException)
			{
				// No-op. The caller falls back to the login language or empty values.
			}
		}

		private void CachePossibleValues(string countryCode, SalutationsCollection salutations)
		{
			var possibleValues = CreatePossibleValuesFromSalutationsCollection(salutations).ToArray();
			_salutationsPossibleValuesCache[countryCode] = possibleValues;
		}

        private bool TryGetPossibleValuesByPreferredValue(string preferredValue, SalutationPossibleValues[] possibleValues, out SalutationPossibleValues result)
        {
            // With a null preferredValue this matches an entry whose PreferredValue is null; an
            // entry whose PreferredValue is "" is only found by the second pass below.
            var specificSalutation = possibleValues.FirstOrDefault(possibleValue => string.Equals(possibleValue.PreferredValue, preferredValue, System.StringComparison.OrdinalIgnoreCase));
            if (specificSalutation != null)
            {
                result =  specificSalutation;
                return true;
            }

            result = possibleValues.FirstOrDefault(possibleValue => string.IsNullOrEmpty(possibleValue.PreferredValue));
            return result != null;
        }

        private IEnumerable<SalutationPossibleValues> CreatePossibleValuesFromSalutationsCollection(SalutationsCollection salutationsCollection)
		{
			if (salutationsCollection == null)
				yield break;

			foreach (var salutation in salutationsCollection)
			{
				yield return new SalutationPossibleValues(
					CreatePossibleValues(salutation.AddressTerms),
					CreatePossibleValues(salutation.AddressLetters),
					salutation.PreferredValue);
			}
		}

		private PossibleValues CreatePossibleValues(IReadOnlyDictionary<Gender, string[]> items)
		{
			if (items == null)
				return new PossibleValues();

			// Gender keys are dropped: all strings of all genders become one flat list with no
			// display value.
			return new PossibleValues(items
				.SelectMany(item => item.Value)
				.Select(value => new PossibleValue(
					databaseValue: value,
					displayValue: null)));
		}
	}
}
