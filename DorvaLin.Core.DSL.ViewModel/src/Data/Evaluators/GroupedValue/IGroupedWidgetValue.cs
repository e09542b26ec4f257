/*
 * Declares one grouped widget value: group name, formatted text, nullable numeric value, color,
 * and an optionally available mass-data context item.
 */
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Context.Item;

namespace DorvaLin.Core.DSL.ViewModel.Data.Evaluators.GroupedValue
{
    public interface IGroupedWidgetValue
    {
        string GroupName { get; }
        string FormattedValue { get; }
        decimal? NumericValue { get; }
        Color Color { get; }
        bool CanCreateItemsContextItem { get; }
        IMassDataContextItem CreateItemsContextItem();
    }
}
