/*
 * Declares a factory mapping a read-only list of grouped widget values to list item view models.
 */
using System.Collections.Generic;
using DorvaLin.Core.DSL.ViewModel.Data.Evaluators.GroupedValue;

namespace DorvaLin.Core.DSL.ViewModel.Widget.List
{
    public interface IGroupedValuesListItemsViewModelFactory
    {
        IReadOnlyList<GroupedValuesListItemViewModel> Create(IReadOnlyList<IGroupedWidgetValue> groupedWidgetValues);
    }
}
