/*
 * Declares a read-only list of grouped values plus a formatter for decimal values.
 */
using System.Collections.Generic;

namespace DorvaLin.Core.DSL.ViewModel.Data.Evaluators.GroupedValue
{
    public interface IGroupedWidgetValues : IReadOnlyList<IGroupedWidgetValue>
    {
        string FormatNumericValue(decimal numericValue);
    }
}
