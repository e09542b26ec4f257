/*
 * Presents a list of view models as a read-only list of RenderableItemSource objects. Each item is
 * built the first time it is read, from its view model and a renderer from the supplied factory,
 * and is then cached at its index. When the wrapped list reports a change, additions shift and
 * grow the cache and are passed on as an Add event. Any other change disposes the cache and raises
 * Reset. Dispose detaches from the list and disposes the cached items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Rendering.Renderer;

namespace DorvaLin.Core.Framework.Rendering.Binding
{
    public class RenderableItemsSource: IReadOnlyList<RenderableItemSource>, IDisposable, INotifyCollectionChanged
    {
        private readonly System.Func<BaseViewModel, IRenderer> _rendererFactory;

        private readonly IList _itemViewModels;
        public IList RawItems
        {
            get
            {
                return _itemViewModels;
            }
        }

        /// <summary>
        /// One slot per view model index, where null means not yet built; after each handled change
        /// its length matches the wrapped list's count.
        /// </summary>
        private RenderableItemSource[] _itemSources;

        public int Count {
            get {
                // Count follows the cache, not the raw list, so it shows the old size until the
                // list's change event has been handled.
                return _itemSources.Length;
            }
        }

        public RenderableItemSource this[int index]
        {
            get {
                return this.GetItemAt(index);
            }
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public RenderableItemsSource(System.Func<BaseViewModel, IRenderer> rendererFactory, IList itemViewModels)
        {
            this._rendererFactory = rendererFactory;
            this._itemViewModels = itemViewModels;

            this._itemSources = new RenderableItemSource[_itemViewModels.Count];

            if (_itemViewModels is INotifyCollectionChanged notificationList)
            {
                notificationList.CollectionChanged += this.ItemsOnCollectionChanged;
            }
        }

        private RenderableItemSource GetItemAt(int index)
        {
            // An out-of-range index returns null instead of throwing, and the indexer passes this
            // on.
            if (index < 0 || index >= _itemSources.Length)
            {
                return null;
            }

            var itemSource = _itemSources[index];

            if (itemSource == null)
            {
                // An item that is not a BaseViewModel becomes null here and is handed to the
                // factory as null.
                var viewModel = _itemViewModels[index] as BaseViewModel;
                var renderer = _rendererFactory.Invoke(viewModel);

                itemSource = new RenderableItemSource(viewModel, renderer);

                _itemSources[index] = itemSource;
            }

            return itemSource;
        }

        /// <summary>
        /// This compares by reference against built items only, so a slot that has not been built
        /// never matches.
        /// </summary>
        protected int IndexOf(RenderableItemSource itemSource)
        {
            if (itemSource == null)
            {
                return -1;
            }

            for (int i = 0; i < _itemSources.Length; i++)
            {
                if (itemSource == _itemSources[i])
                {
                    return i;
                }
            }

            return -1;
        }

        private void ItemsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs eventArgs)
        {
            if (eventArgs.Action == NotifyCollectionChangedAction.Add)
            {
                // The start index comes from the event, or is the old cache length when the event
                // gives none, and the count is the growth of the list. For example, 3 cached
                // slots and a list of 5 give 2 items starting at index 3 when appended.
                var oldCount = _itemSources.Length;
                var addedCount = _itemViewModels.Count - oldCount;
                // A start index outside 0..oldCount is treated as an append at the end.
                var startIndex = eventArgs.NewStartingIndex >= 0 && eventArgs.NewStartingIndex <= oldCount ? eventArgs.NewStartingIndex : oldCount;

                System.Array.Resize(ref _itemSources, _itemViewModels.Count);

                // If the list did not grow, nothing is shifted and no event is raised, though
                // Resize has already set the cache length.
                if (addedCount > 0)
                {
                    // This moves the cached items after the insertion point up so they stay
                    // aligned with their view models. For example, inserting 2 at index 1 with 4
                    // cached moves slots 1..3 to 3..5, and Array.Copy handles the overlap.
                    System.Array.Copy(_itemSources, startIndex, _itemSources, startIndex + addedCount, oldCount - startIndex);
                    // Emptying the gap lets the new items be built on demand.
                    System.Array.Clear(_itemSources, startIndex, addedCount);

                    // Enumerating through GetItemAt builds the new items before they go out in the
                    // event.
                    var addedItems = this.Skip(startIndex).Take(addedCount);

                    CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, addedItems.ToArray(), startIndex));
                }
            }
            else
            {
                // Remove, Replace, Move and Reset all come here, so every built item is disposed
                // and a fresh, empty cache is sized to the list.
                for (int i = 0; i < _itemSources.Length; i++)
                {
                    _itemSources[i]?.Dispose();
                }

                _itemSources = new RenderableItemSource[_itemViewModels.Count];

                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        public IEnumerator<RenderableItemSource> GetEnumerator()
        {
            // Count is read again on each step, and each item is built as it is reached.
            for (int i = 0; i < this.Count; i++)
            {
                yield return this.GetItemAt(i);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public void Dispose()
        {
            // Detaching first stops later notifications from rebuilding the cache. The slots are
            // then nulled but the length is kept, so a later read builds a new item.
            if(_itemViewModels is INotifyCollectionChanged notificationList)
            {
                notificationList.CollectionChanged -= this.ItemsOnCollectionChanged;
            }

            for (int i = 0; i < _itemSources.Length; i++)
            {
                _itemSources[i]?.Dispose();
                _itemSources[i] = null;
            }
        }
    }
}
