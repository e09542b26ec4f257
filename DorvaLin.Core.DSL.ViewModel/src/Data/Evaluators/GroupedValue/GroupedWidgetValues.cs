/*
 * Holds a fixed snapshot of grouped values together with the formatter for their numeric values.
 * It exposes them as a read-only list that can be indexed and enumerated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace DorvaLin.Core.DSL.ViewModel.Data.Evaluators.GroupedValue
{
	public class GroupedWidgetValues : IGroupedWidgetValues
	{
		private readonly Func<decimal, string> _numericValueFormatter;
		private readonly IReadOnlyList<IGroupedWidgetValue> _values;
		public int Count => _values.Count;

		public IGroupedWidgetValue this[int index] => _values[index];

		public GroupedWidgetValues(IEnumerable<IGroupedWidgetValue> groupedWidgetValues, Func<decimal, string> numericValueFormatter)
		{
			_numericValueFormatter = numericValueFormatter;

			// Copying to an array enumerates the input once, so later changes to the source do not
			// show here.
			_values = groupedWidgetValues.ToArray();
		}

		public string FormatNumericValue(decimal numericValue)
		{
			// Delegates to the formatter given at construction, so a null formatter fails here
			// rather than in the constructor.
			return _numericValueFormatter(numericValue);
		}

		public IEnumerator<IGroupedWidgetValue> GetEnumerator()
		{
			return _values.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
