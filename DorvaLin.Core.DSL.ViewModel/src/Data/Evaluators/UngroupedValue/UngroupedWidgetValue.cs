/*
 * Holds a formatted display string and an optional factory for the items context item behind it.
 */
using System;
using DorvaLin.Core.Framework.Context.Item;

namespace DorvaLin.Core.DSL.ViewModel.Data.Evaluators.UngroupedValue
{
    public class UngroupedWidgetValue : IUngroupedWidgetValue
    {
        private readonly Func<IMassDataContextItem> _itemsContextItemFactory;

        public string FormattedValue { get; }

        public UngroupedWidgetValue(string formattedValue, Func<IMassDataContextItem> itemsContextItemFactory = null)
        {
            FormattedValue = formattedValue;

            _itemsContextItemFactory = itemsContextItemFactory;
        }

        public IMassDataContextItem CreateItemsContextItem()
        {
            // Returns null when no factory was given; otherwise the factory runs on every call, so
            // each call may yield a new item.
            return _itemsContextItemFactory?.Invoke();
        }
    }
}
