using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LorleRix.DomainEntity.EntityConverter;

namespace LorleRix.DomainEntity.Schema.SelectionValueListFieldType
{
	/// <summary>
	/// Represents a list of possible values which can be put in a selection or valuelist.
	/// </summary>
	[JsonConverter(typeof(PossibleValuesConverter))]
	public sealed class PossibleValues : IPossibleValueCollection
	{
		/// <summary>
		/// Each access builds a new instance, so adding to one Empty result never affects another.
		/// </summary>
		public static PossibleValues Empty => new PossibleValues(Enumerable.Empty<IPossibleValue>());

		/// <summary>
		/// List of values.
		/// </summary>
		private readonly List<IPossibleValue> _values;

		/// <summary>
		/// Number of values.
		/// </summary>
		public int Count => _values.Count;

		/// <summary>
		/// Instantiates an empty <see cref="PossibleValues"/> collection.
		/// </summary>
		public PossibleValues()
		{
			_values = new List<IPossibleValue>();
		}

		/// <summary>
		/// Instantiates a <see cref="PossibleValues"/> collection with the specified values.
		/// </summary>
		/// <param name="possibleValues">Collection of possible values.</param>
		public PossibleValues(IEnumerable<IPossibleValue> possibleValues)
		{
			// The input is copied, so later changes to the source sequence are not seen. A null
			// sequence throws.
			_values = new List<IPossibleValue>(possibleValues);
		}

		/// <summary>
		/// Adds a possible value.
		/// </summary>
		/// <param name="possibleValue">Possible value.</param>
		public void Add(IPossibleValue possibleValue)
		{
			// No duplicate check is made here, unlike in AddMany.
			_values.Add(possibleValue);
		}

		/// <summary>
		/// Returns a possible value by index.
		/// </summary>
		/// <param name="index">Zero-based index.</param>
		/// <returns></returns>
		public IPossibleValue GetByIndex(int index)
		{
			// An out-of-range index throws; GetByIndexOrDefault returns null instead.
			return _values[index];
		}

		/// <summary>
		/// Returns the specified possible value.
		/// </summary>
		/// <param name="index">Zero-based index.</param>
		/// <returns></returns>
		public IPossibleValue GetByIndexOrDefault(int index)
		{
			if (index < 0 || index >= _values.Count)
			{
				return null;
			}
			return _values[index];
		}

		/// <summary>
		/// Returns the first possible value which has the specified display value.
		/// </summary>
		/// <param name="displayValue">Display value.</param>
		/// <returns></returns>
		public IPossibleValue FindByDisplayValue(object displayValue)
		{
			// The first match in insertion order wins. The match rule is each element's
			// DisplayValueEquals.
			return _values.FirstOrDefault(possibleValue => possibleValue.DisplayValueEquals(displayValue));
		}

		/// <summary>
		/// Returns the first possible value which has the specified display language ID.
		/// </summary>
		/// <param name="displayId">Display language ID.</param>
		/// <returns></returns>
		public IPossibleValue FindByDisplayId(string displayId)
		{
			// ReSharper disable SpecifyStringComparison
			return _values.FirstOrDefault(possibleValue => string.Equals(possibleValue.DisplayId, displayId, StringComparison.OrdinalIgnoreCase));
			// ReSharper restore SpecifyStringComparison
		}

		/// <summary>
		/// Returns the first possible value which has the specified database value.
		/// </summary>
		/// <param name="databaseValue">Database value.</param>
		/// <returns></returns>
		public IPossibleValue FindByDatabaseValue(object databaseValue)
		{
			return _values.FirstOrDefault(possibleValue => possibleValue.DatabaseValueEquals(databaseValue));
		}

		/// <summary>
		/// Returns the first possible value which has the specified database language value.
		/// </summary>
		/// <param name="databaseLanguageValue">Database language value.</param>
		/// <returns></returns>
		public IPossibleValue FindByDatabaseLanguageValue(string databaseLanguageValue)
		{
			return _values.FirstOrDefault(possibleValue => possibleValue.DatabaseLanguageValueEquals(databaseLanguageValue));
		}

		/// <summary>
		/// Adds all the values that are not already in this list.
		/// </summary>
		/// <param name="values">Possible values to add.</param>
		public void AddMany(IEnumerable<IPossibleValue> values)
		{
			foreach (var possibleValue in values)
			{
				// Duplicates are judged by value equality, which for PossibleValue means the three
				// stored values. Repeats within the input itself are skipped too, because each
				// added item is checked against the growing list.
				if (_values.Contains(possibleValue))
				{
					continue;
				}
				_values.Add(possibleValue);
			}
		}

		/// <summary>
		/// Removes all the possible values.
		/// </summary>
		public void Clear()
		{
			_values.Clear();
		}

		public IEnumerator<IPossibleValue> GetEnumerator()
		{
			// This enumerates the live list, so adding or clearing during enumeration throws
			// InvalidOperationException.
			return _values.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
