/*
 * Declares an ungrouped widget value with formatted text and a mass-data context item factory.
 */
using DorvaLin.Core.Framework.Context.Item;

namespace DorvaLin.Core.DSL.ViewModel.Data.Evaluators.UngroupedValue
{
    public interface IUngroupedWidgetValue
    {
        string FormattedValue { get; }
        IMassDataContextItem CreateItemsContextItem();
    }
}
