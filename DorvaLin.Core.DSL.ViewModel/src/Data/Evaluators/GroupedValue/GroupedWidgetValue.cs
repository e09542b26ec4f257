/*
 * Holds one group's display data and an optional factory that builds a context item for the
 * group's items on demand. The factory runs anew on each call, so each call may return a separate
 * item.
 */
using System;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Context.Item;

namespace DorvaLin.Core.DSL.ViewModel.Data.Evaluators.GroupedValue
{
    public class GroupedWidgetValue : IGroupedWidgetValue
    {
        private readonly Func<IMassDataContextItem> _itemsContextItemFactory;

        public string GroupName { get; }
        public string FormattedValue { get; }
        public decimal? NumericValue { get; }
        public Color Color { get; }
        public bool CanCreateItemsContextItem { get; }

        public GroupedWidgetValue(string groupName, string formattedValue, decimal? numericValue, Color color, Func<IMassDataContextItem> itemsContextItemFactory)
        {
            _itemsContextItemFactory = itemsContextItemFactory;

            GroupName = groupName;
            FormattedValue = formattedValue;
            NumericValue = numericValue;
            Color = color;
            // Derived once from the factory, so callers can check it before asking for items.
            CanCreateItemsContextItem = _itemsContextItemFactory != null;
        }

        public IMassDataContextItem CreateItemsContextItem()
        {
            // Returns null when no factory was given.
            return _itemsContextItemFactory?.Invoke();
        }
    }
}
