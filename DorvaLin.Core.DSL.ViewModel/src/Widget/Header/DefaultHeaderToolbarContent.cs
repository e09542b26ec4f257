/*
 * Collects the items of one header toolbar in insertion order and maps each widget to its
 * DefaultHeaderItem, so views can attach through their view model. Item width and visibility
 * changes are re-raised as SizeChanged and ItemVisibilityChanged, which DefaultHeaderContent
 * listens to. The menu and static items get InfinitePriority and are never chosen for hiding;
 * favorites get a priority from the caller.
 */
using System;
using System.Collections.Generic;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Header
{
    public class DefaultHeaderToolbarContent : BaseViewModel, IDefaultHeaderToolbarContent
    {
        /// <summary>
        /// Priority that FindNextItemToHide skips, marking an item that is never hidden for lack of
        /// width.
        /// </summary>
        public const int InfinitePriority = int.MaxValue;

        public IList<DefaultHeaderItem> Items { get; } = new List<DefaultHeaderItem>();

        public event EventHandler SizeChanged;
        public event EventHandler ItemVisibilityChanged;

        public void AddStaticItem(WidgetViewModel widgetViewModel)
        {
            AddItem(widgetViewModel, InfinitePriority);
        }

        public void AddMenu(WidgetViewModel widgetViewModel)
        {
            AddItem(widgetViewModel, InfinitePriority).IsMenu = true;
        }

        public void AddFavoriteItem(WidgetViewModel toolbarWidgetViewModel, int priority, WidgetViewModel menuWidgetViewModel)
        {
            AddItem(toolbarWidgetViewModel, priority).MenuWidget = menuWidgetViewModel;
        }

        private DefaultHeaderItem AddItem(WidgetViewModel widgetViewModel, int priority)
        {
            var headerItem = new DefaultHeaderItem(widgetViewModel, priority);

            Items.Add(headerItem);

            // The dictionary keeps one item per widget; adding the same widget again replaces the
            // mapping while Items keeps both entries.
            _itemDict[widgetViewModel] = headerItem;

            headerItem.WidthChanged += OnItemWidthChanged;
            headerItem.VisibilityChanged += OnItemVisibilityChanged;

            return headerItem;
        }

        private readonly IDictionary<WidgetViewModel, DefaultHeaderItem> _itemDict = new Dictionary<WidgetViewModel, DefaultHeaderItem>();

        public void SetItemView(IDefaultHeaderItemView itemView)
        {
            DefaultHeaderItem headerItem;
            // Views whose view model matches no item are ignored.
            if (TryGetHeaderItem(itemView, out headerItem))
            {
                headerItem.View = itemView;
            }
        }

        public void ClearItemView(IDefaultHeaderItemView itemView)
        {
            DefaultHeaderItem headerItem;
            if (TryGetHeaderItem(itemView, out headerItem))
            {
                headerItem.View = null;
            }
        }

        private bool TryGetHeaderItem(IDefaultHeaderItemView itemView, out DefaultHeaderItem headerItem)
        {
            headerItem = null;

            // A null view or a view without a view model finds nothing.
            if (itemView?.ItemViewModel == null)
            {
                return false;
            }

            return _itemDict.TryGetValue(itemView.ItemViewModel, out headerItem);
        }

        #region Event Handling

        private void OnItemWidthChanged(object sender, EventArgs eventArgs)
        {
            SizeChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnItemVisibilityChanged(object sender, EventArgs eventArgs)
        {
            // Only events from header items are forwarded as a toolbar-level
            // ItemVisibilityChanged.
            if (sender is DefaultHeaderItem)
            {
                ItemVisibilityChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public override void OnUnload()
        {
            // Detaches from every item and lets each item drop its own widget subscriptions.
            foreach (var item in Items)
            {
                item.WidthChanged -= OnItemWidthChanged;
                item.VisibilityChanged -= OnItemVisibilityChanged;
                item.OnUnload();
            }
        }

        #endregion
    }
}
