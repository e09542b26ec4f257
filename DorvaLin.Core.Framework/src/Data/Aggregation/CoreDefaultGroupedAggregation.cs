/*
 * Turns a list of raw group/value pairs into the groups returned to callers. GetGroups first
 * resolves the stored pairs: for suggestion-type group fields, comma-joined multi-selection keys
 * are split, and pairs with the same key are merged using the aggregation function. It then either
 * orders the groups by possible values or sorts them by their formatted text. Last, it drops null
 * or zero groups as the options request and wraps each remaining group with the formatter and
 * field definitions. The stored pairs are never changed, so each call starts again from the
 * constructor's snapshot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.Formatting;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.Framework.Data.Aggregation
{
    public class CoreDefaultGroupedAggregation : ICoreGroupedAggregation, ICoreAggregation
	{
		private readonly IValueFormatterService _valueFormatterService;
		private readonly ObjectType _objectType;
		/// <summary>
		/// Filled once in the constructor and only read after that; the resolve step builds its own
		/// working list from it.
		/// </summary>
		private readonly List<GroupedValue> _groupedValues = new List<GroupedValue>();
        private readonly IFieldDefinition _groupFieldDefinition;

		public AggregationFunction Function { get; }
		public IFieldDefinition ValueFieldDefinition { get; }

		public CoreDefaultGroupedAggregation(IValueFormatterService valueFormatterService, GroupedValueList groupedValueList, AggregationFunction function, ObjectType objectType, IFieldDefinition groupFieldDefinition, IFieldDefinition valueFieldDefinition)
		{
			_valueFormatterService = valueFormatterService;
			Function = function;
			_objectType = objectType;
			_groupFieldDefinition = groupFieldDefinition;
			ValueFieldDefinition = valueFieldDefinition;

			// A null list leaves the aggregation with no groups rather than failing later.
			if (groupedValueList != null)
			{
				_groupedValues.AddRange(groupedValueList.Values);
			}
		}

		public IReadOnlyList<ICoreGroupedAggregatedValue> GetGroups(CoreGroupedAggregationListingOptions options = CoreGroupedAggregationListingOptions.None)
		{
			// Later steps dereference the group field definition, so a missing definition has to
			// end the call here with an empty result.
			if (_groupFieldDefinition == null || ValueFieldDefinition == null)
			{
				return Array.Empty<CoreGroupedAggregatedValue>();
			}

			// The null check in IsIncluded runs again after the transform because
			// ReturnAllSuggestionsAsGroups adds null-valued groups for unmatched suggestions, and
			// IgnoreGroupsWithNullValues must remove them too.
			return CreateGroupedValues(options)
				.Where(groupedValue => IsIncluded(groupedValue, options))
				.Select(groupedValue => new CoreGroupedAggregatedValue(_valueFormatterService, groupedValue, _objectType, _groupFieldDefinition, ValueFieldDefinition))
				.ToList();
		}

		private IEnumerable<GroupedValue> CreateGroupedValues(CoreGroupedAggregationListingOptions options)
		{
			var resolvedGroupedValues = ResolveGroupedValues(options);
			return TransformGroupedValues(resolvedGroupedValues, options);
		}

		private bool IsIncluded(GroupedValue groupedValue, CoreGroupedAggregationListingOptions options)
		{
			if (groupedValue.Value == null && options.HasFlag(CoreGroupedAggregationListingOptions.IgnoreGroupsWithNullValues))
			{
				return false;
			}

			// Only boxed int, long, float, double and decimal values can count as zero; a zero of
			// any other type, such as a short, is kept.
			if (options.HasFlag(CoreGroupedAggregationListingOptions.IgnoreGroupsWithZeroValues)
				&& (groupedValue.Value is int && (int) groupedValue.Value == 0
					|| groupedValue.Value is long && (long) groupedValue.Value == 0
					|| groupedValue.Value is float && (float) groupedValue.Value == 0
					|| groupedValue.Value is double && (double) groupedValue.Value == 0
					|| groupedValue.Value is decimal && (decimal) groupedValue.Value == 0M))
			{
				return false;
			}

			return true;
		}

		public string FormatValue(object value, CoreAggregatedValueFormatOptions formatOptions = null)
		{
			return CoreAggregatedValue.FormatValue(_valueFormatterService, value, _objectType, ValueFieldDefinition, formatOptions);
		}

		private IEnumerable<GroupedValue> ResolveGroupedValues(CoreGroupedAggregationListingOptions options)
		{
			var groupedValues = new List<GroupedValue>(); 
			foreach (var groupedValue in this._groupedValues)
			{
				ResolveGroupedValue(groupedValues, groupedValue, options);
			}

			return groupedValues;
		}

		/// <summary>
		/// Appends groupedValue to groupedValues, splitting its key, merging it into an existing
		/// entry, or adding it unchanged.
		/// </summary>
		private void ResolveGroupedValue(List<GroupedValue> groupedValues, GroupedValue groupedValue, CoreGroupedAggregationListingOptions options)
		{
			if (groupedValue.Value == null && options.HasFlag(CoreGroupedAggregationListingOptions.IgnoreGroupsWithNullValues))
			{
				return;
			}

			// Only string or null keys on a suggestion-type group field, under a function other
			// than Average, go on to the split and merge steps. Averages can't be combined from
			// two averages alone, so they always stay separate.
			if (this.Function == AggregationFunction.Average || _groupFieldDefinition.FieldType != FieldType.Suggestions && _groupFieldDefinition.FieldType != FieldType.Suggestions || !(groupedValue.Group is string) && groupedValue.Group != null)
			{
				groupedValues.Add(groupedValue);
				return;
			}

			var groupFieldValue = groupedValue.Group as string;

			// Multiple erp values
			if (options.HasFlag(CoreGroupedAggregationListingOptions.ResolveMultiSelectionGroups) && _groupFieldDefinition.PossibleValueCardinality.HasValue)
			{
				// Example: a Sum pair with key "A, B" and value 3 gives "A" and "B" each 3. If "A"
				// already holds 2, it becomes 5 instead of getting a second entry.
				if (_groupFieldDefinition.PossibleValueCardinality.Value.CanSelectMultiplePossibleValues() && groupFieldValue != null && groupFieldValue.IndexOf(",", StringComparison.Ordinal) >= 0)
				{
					// Trim removes the spaces after the commas, so "A, B" gives "A" and "B" and
					// the keys match the existing entries.
					var groupFieldValues = groupFieldValue.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries).Select(value => value.Trim());
					foreach (var element in groupFieldValues)
					{
						int existingIndex;
						if (TryFindIndexWithGroupValue(groupedValues, element, out existingIndex))
						{
							// We already have a grouped value with this group - merge it.
							MergeWithExistingGroup(groupedValues, existingIndex, groupedValue);
						}
						else
						{
							// We have no existing group - create new.
							var resolvedGroupedValue = new GroupedValue(element, groupedValue.Value);
							groupedValues.Add(resolvedGroupedValue);
						}
					}
					return;
				}
			}

			// A key that needs no split is also merged with an earlier entry that has the same key
			// under case-insensitive ordinal comparison.
			int existingIndex2;
			if (TryFindIndexWithGroupValue(groupedValues, groupFieldValue, out existingIndex2))
			{
				// We already have a grouped value with this group - merge it.
				MergeWithExistingGroup(groupedValues, existingIndex2, groupedValue);
			}
			else
			{
				// We have no existing group - create new.
				groupedValues.Add(groupedValue);
			}
		}

		private bool TryFindIndexWithGroupValue(List<GroupedValue> groupedValues, string groupFieldValue, out int index)
		{
			// A key that is not a string compares as null, so a null search key also finds such
			// entries.
			index = groupedValues.FindIndex(group => string.Equals(group.Group as string, groupFieldValue, StringComparison.OrdinalIgnoreCase));
			return index >= 0;
		}

		private void MergeWithExistingGroup(List<GroupedValue> groupedValues, int existingIndex, GroupedValue groupedValue)
		{
			var existingGroup = groupedValues[existingIndex];
			GroupedValue newGroupedValue = null;

			// Average and any other function leave newGroupedValue null, so the existing entry
			// stays as it is.
			switch (this.Function)
			{
				case AggregationFunction.Count:
				case AggregationFunction.Sum:
					// Count and Sum both merge by adding: counts of 4 and 2 become 6.
					newGroupedValue = CreateMergedGroup(existingGroup, groupedValue, (val1, val2) => val1 + val2);
					break;
				// Min is merged by taking the smaller of the two values.
				case AggregationFunction.Min:
					newGroupedValue = CreateMergedGroup(existingGroup, groupedValue, Math.Min);
					break;
				case AggregationFunction.Max:
					newGroupedValue = CreateMergedGroup(existingGroup, groupedValue, Math.Max);
					break;
			}

			// A failed merge keeps the earlier entry and drops the value of the entry being
			// merged.
			if (newGroupedValue != null)
			{
				groupedValues[existingIndex] = newGroupedValue;
			}
		}

		/// <summary>
		/// Does the arithmetic in decimal and converts the result back to the value field's numeric
		/// type.
		/// </summary>
		private GroupedValue CreateMergedGroup(GroupedValue existingGroupedValue, GroupedValue newGroupedValue, Func<decimal, decimal, decimal> aggregationFunc)
		{
			try
			{
				var val1 = Convert.ToDecimal(existingGroupedValue.Value);
				var val2 = Convert.ToDecimal(newGroupedValue.Value);
				var result = aggregationFunc.Invoke(val1, val2);

				object valueIndependentOfNumericType = null;
				// Int and Long results are converted back so the merged value keeps the field's
				// type. Any other field type gives null, and the merge is skipped.
				switch (ValueFieldDefinition.FieldType)
				{
					case FieldType.Int:
						valueIndependentOfNumericType = Convert.ToInt32(result);
						break;
					case FieldType.Long:
						valueIndependentOfNumericType = Convert.ToInt64(result);
						break;
					case FieldType.Decimal:
					case FieldType.Double:
						valueIndependentOfNumericType = result;
						break;
				}

				return valueIndependentOfNumericType == null ? null : new GroupedValue(existingGroupedValue.Group, valueIndependentOfNumericType);
			}
			catch
			{
				return null;
			}
		}

		private IEnumerable<GroupedValue> TransformGroupedValues(IEnumerable<GroupedValue> groupedValues, CoreGroupedAggregationListingOptions options)
		{
			// Possible values and cardinality come from the delegating field when there is one,
			// while sorting and formatting still use the group field itself.
			var groupFieldDelegateField = _groupFieldDefinition.DelegatingFieldDefinition ?? _groupFieldDefinition;

			var possibleValues = groupFieldDelegateField.PossibleValues;
			var possibleValueCardinality = groupFieldDelegateField.PossibleValueCardinality;

			if (possibleValueCardinality == null || possibleValues == null)
			{
				// GroupValue strings are not guaranteed to be sorted.
				return TransformToSortedGroups(groupedValues);
			}

			// Transform to groups based on possible values, where possible.
			return TransformToSuggestionGroups(groupedValues, possibleValues, possibleValueCardinality.Value, options.HasFlag(CoreGroupedAggregationListingOptions.ReturnAllSuggestionsAsGroups));
		}

		private IEnumerable<GroupedValue> TransformToSortedGroups(IEnumerable<GroupedValue> groupedValues)
		{
			// Groups of any other field type keep the order they already have.
			if (_groupFieldDefinition.FieldType != FieldType.Suggestions && _groupFieldDefinition.FieldType != FieldType.Suggestions)
			{
				return groupedValues;
			}

			// Sorts by the displayed text with current-culture, case-insensitive comparison. A
			// null formatted text becomes an empty string, so it sorts first.
			return groupedValues
				.Select(groupedValue => (Group: _valueFormatterService.Format(groupedValue.Group, _groupFieldDefinition) ?? string.Empty, GroupedValue: groupedValue))
				.OrderBy(namedGroup => namedGroup.Group, StringComparer.CurrentCultureIgnoreCase)
				.Select(namedGroup => namedGroup.GroupedValue);
		}

		private IEnumerable<GroupedValue> TransformToSuggestionGroups(IEnumerable<GroupedValue> groupedValues, IPossibleValueCollection possibleValues, PossibleValueCardinality possibleValueCardinality, bool includeEmptySuggestionValues)
		{
			// A copy, so entries can be removed as they are matched without changing the caller's
			// sequence.
			var undeterminedGroupedValues = new List<GroupedValue>(groupedValues);
			var groupedValuesBySuggestion = new List<GroupedValue>();

			// Runs before the empty-group step, so a possible value that matches a null key takes
			// that entry first.
			TransformSuggestionGroups(undeterminedGroupedValues, groupedValuesBySuggestion, possibleValues, includeEmptySuggestionValues);
			TransformEmptySuggestionGroup(undeterminedGroupedValues, groupedValuesBySuggestion, possibleValueCardinality);

			// If we have unresolved values remaining at this point, add them to the returned list.
			if (undeterminedGroupedValues.Any())
			{
				groupedValuesBySuggestion.AddRange(undeterminedGroupedValues);
			}

			return groupedValuesBySuggestion;
		}

		/// <summary>
		/// Keeps the group with a null key only for N-cardinality lists. For other cardinalities it
		/// is removed, so it is not added as a leftover.
		/// </summary>
		private void TransformEmptySuggestionGroup(List<GroupedValue> originalGroupedValues, List<GroupedValue> resultingGroupedValues, PossibleValueCardinality possibleValueCardinality)
		{
			var emptyGroupIndex = originalGroupedValues.FindIndex(groupedValue => groupedValue.Group == null);
			if (emptyGroupIndex < 0)
			{
				return;
			}

			if (possibleValueCardinality == PossibleValueCardinality.OneToN || possibleValueCardinality == PossibleValueCardinality.ZeroToN)
			{
				// For multiple selection lists, we have an empty group.
				resultingGroupedValues.Add(originalGroupedValues[emptyGroupIndex]);
			}

			originalGroupedValues.RemoveAt(emptyGroupIndex);
		}

		private void TransformSuggestionGroups(List<GroupedValue> originalGroupedValues, List<GroupedValue> resultingGroupedValues, IPossibleValueCollection possibleValues, bool includeEmptySuggestionValues)
		{
			foreach (var possibleValue in possibleValues)
			{
				// Only the first match is used for each possible value; a later match of the same
				// value is left over and added at the end.
				var groupedValueIndex = originalGroupedValues.FindIndex(groupedValue => possibleValue.DatabaseValueEquals(groupedValue.Group));
				if (groupedValueIndex >= 0)
				{
					// The result takes the possible value's database value as its key and follows
					// the order of the possible values. For possible values X, Y, Z with data for
					// Z and X, the output is X, Z.
					resultingGroupedValues.Add(new GroupedValue(possibleValue.GetDatabaseValue<object>(), originalGroupedValues[groupedValueIndex].Value));
					originalGroupedValues.RemoveAt(groupedValueIndex);
				}
				else if (includeEmptySuggestionValues)
				{
					// Includes a suggestion that has no data as a group with a null value.
					resultingGroupedValues.Add(new GroupedValue(possibleValue.GetDatabaseValue<object>(), null));
				}
			}
		}
	}
}
