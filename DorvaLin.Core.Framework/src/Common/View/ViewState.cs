/*
 * Per-view storage holding at most one item per type, with the dictionary created on first set and
 * dropped on dispose.
 */
using System;
using System.Collections.Generic;

namespace DorvaLin.Core.Framework.Common.View
{
    internal class ViewState : IViewState
    {
        private Dictionary<Type, object> _items;

        public bool TryGetStateItem<TStateItem>(out TStateItem stateItem)
        {
            stateItem = default(TStateItem);
            if (_items == null || !_items.TryGetValue(typeof(TStateItem), out var stateItemObject))
            {
                return false;
            }

            stateItem = (TStateItem)stateItemObject;

            // A stored null counts as absent.
            return stateItem != null;
        }

        public void SetStateItem<TStateItem>(TStateItem stateItem)
        {
            if (_items == null)
            {
                _items = new Dictionary<Type, object>();
            }

            // Keyed by the type argument, not the runtime type, so an item set as a base type is
            // found only by asking for that type.
            _items[typeof(TStateItem)] = stateItem;
        }

        public virtual void Dispose()
        {
            _items?.Clear();
            _items = null;
        }
    }
}
