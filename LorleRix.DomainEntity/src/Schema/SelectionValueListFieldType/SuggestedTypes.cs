using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LorleRix.DomainEntity.Converters;

namespace LorleRix.DomainEntity.Schema.SelectionValueListFieldType
{
	/// <summary>
	/// Represents a list of suggested types.
	/// </summary>
	[JsonConverter(typeof(SuggestedTypesConverter))]
	public class SuggestedTypes : IEnumerable<SuggestedType>
	{
		/// <summary>
		/// Suggested types.
		/// </summary>
		private readonly SuggestedType[] _suggestedTypes;

		/// <summary>
		/// Returns the suggested statuses available for the specified suggested type.
		/// </summary>
		/// <param name="key">Suggested type database value.</param>
		/// <returns></returns>
		public IEnumerable<SuggestedStatus> this[string key] => GetSuggestedStatuses(key);

		/// <summary>
		/// Instantiates a <see cref="SuggestedTypes"/> collection.
		/// </summary>
		/// <param name="suggestedTypes">List of suggested types.</param>
		public SuggestedTypes(IEnumerable<SuggestedType> suggestedTypes)
		{
			// This takes a snapshot in constructor order, so later changes to the source are not
			// seen. A null argument throws.
			_suggestedTypes = suggestedTypes.ToArray();
		}

		/// <summary>
		/// Searches for a suggested type by type value.
		/// </summary>
		/// <param name="typeValue">Database value: type.</param>
		/// <returns>The first match found.</returns>
		public SuggestedType FindByTypeValue(string typeValue)
		{
			// Both sides are strings, so the match ignores case. A null typeValue matches only a
			// type whose database value is null.
			return _suggestedTypes.FirstOrDefault(suggestedType => suggestedType.DatabaseValueEquals(typeValue));
		}

		/// <summary>
		/// Searches for a suggested type by database language type value.
		/// </summary>
		/// <param name="databaseLanguageTypeValue">Database language value: type.</param>
		/// <returns>The first match found.</returns>
		public SuggestedType FindByDatabaseLanguageTypeValue(string databaseLanguageTypeValue)
		{
			return _suggestedTypes.FirstOrDefault(suggestedType => suggestedType.DatabaseLanguageValueEquals(databaseLanguageTypeValue));
		}

		/// <summary>
		/// Searches for suggested types by a list of database language type values.
		/// </summary>
		/// <param name="databaseLanguageTypes">A list of database language values: type.</param>
		/// <returns>Returns a list of suggested types that match.</returns>
		public IEnumerable<SuggestedType> FindByDatabaseLanguageTypeValues(IEnumerable<string> databaseLanguageTypes)
		{
			// This is an iterator, so even the null check runs only when the result is enumerated.
			// Null or empty entries and entries with no match are skipped, so the result may be
			// shorter than the input. Repeated entries yield the same type again.
			if (databaseLanguageTypes == null)
			{
				yield break;
			}
			foreach (var databaseLanguageType in databaseLanguageTypes)
			{
				if (string.IsNullOrEmpty(databaseLanguageType))
				{
					continue;
				}
				var suggestedType = FindByDatabaseLanguageTypeValue(databaseLanguageType);
				if (suggestedType == null)
				{
					continue;
				}
				yield return suggestedType;
			}
		}

		private IEnumerable<SuggestedStatus> GetSuggestedStatuses(string typeValue)
		{
			var suggestedType = _suggestedTypes.FirstOrDefault(type => string.Equals(type.GetDatabaseValue<string>(), typeValue, System.StringComparison.OrdinalIgnoreCase));
			// An unknown key, or a type whose Statuses is null, gives an empty sequence rather
			// than null, so the indexer result can be enumerated directly.
			return suggestedType?.Statuses ?? Enumerable.Empty<SuggestedStatus>();
		}

		public IEnumerator<SuggestedType> GetEnumerator()
		{
			return _suggestedTypes.AsEnumerable().GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
