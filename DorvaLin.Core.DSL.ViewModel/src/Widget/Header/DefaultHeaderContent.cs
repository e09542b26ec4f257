/*
 * Holds the title and the two toolbars (view and action) of a form header and decides which
 * toolbar items fit into Width. Each recalculation marks every non-menu item visible and subtracts
 * the title minimum and the toolbar margins from Width. It then hides items in ascending Priority
 * until the measured toolbar width fits, and finally writes the marks to the widgets.
 * Recalculation is triggered by Width changes, toolbar size changes and item visibility changes.
 * Item visibility events are ignored until InitializeVisibilities has run and while results are
 * being applied. Both toolbars must be set through SetToolbarContent before any recalculation,
 * because the width helpers read their Items without null checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Widget.Header;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Header
{
    public class DefaultHeaderContent : HeaderContent, IDefaultHeaderContent
    {
        #region Constructor

        public DefaultHeaderContent(DefaultHeaderViewModel defaultHeaderViewModel)
            : base(defaultHeaderViewModel)
        {
        }

        #endregion

        #region Public Properties

        private readonly DefaultHeaderTitleContent _titleContent = new DefaultHeaderTitleContent();

        public IDefaultHeaderTitleContent TitleContent => _titleContent;

        private DefaultHeaderToolbarContent _viewToolbarContent;
        public IDefaultHeaderToolbarContent ViewToolbarContent => _viewToolbarContent;

        private DefaultHeaderToolbarContent _actionToolbarContent;
        public IDefaultHeaderToolbarContent ActionToolbarContent => _actionToolbarContent;

        private double _width;

        public double Width
        {
            get
            {
                return _width;
            }
            set
            {
                // Changes smaller than half a unit are ignored to avoid recalculating on sub-pixel
                // jitter; going from 300 to 300.4 keeps 300 and triggers nothing.
                if (Math.Abs(_width - value) < 0.5)
                {
                    return;
                }

                _width = value;
                OnWidthChanged();
            }
        }

        #endregion

        #region Private Properties

        private IEnumerable<DefaultHeaderItem> AllHeaderItems
        {
            get
            {
                // Union drops an item instance that appears in both toolbars, so it is processed
                // once; both toolbar contents must be non-null here.
                return _viewToolbarContent.Items.Union(_actionToolbarContent.Items);
            }
        }

        #endregion

        #region Public Methods

        public void SetToolbarContent(DefaultHeaderToolbarType toolbarType, DefaultHeaderToolbarContent toolbarContent)
        {
            switch (toolbarType)
            {
                case DefaultHeaderToolbarType.View:
                    // The old content is unsubscribed before being replaced so it no longer
                    // triggers recalculation; passing the same instance again leaves exactly one
                    // subscription.
                    if (_viewToolbarContent != null)
                    {
                        _viewToolbarContent.SizeChanged -= OnToolbarSizeChanged;
                        _viewToolbarContent.ItemVisibilityChanged -= OnToolbarItemVisibilityChanged;
                    }
                    _viewToolbarContent = toolbarContent;
                    break;
                case DefaultHeaderToolbarType.Action:
                    if (_actionToolbarContent != null)
                    {
                        _actionToolbarContent.SizeChanged -= OnToolbarSizeChanged;
                        _actionToolbarContent.ItemVisibilityChanged -= OnToolbarItemVisibilityChanged;
                    }
                    _actionToolbarContent = toolbarContent;
                    break;
            }

            // A null content just clears the slot without subscribing anything.
            if (toolbarContent != null)
            {
                toolbarContent.SizeChanged += OnToolbarSizeChanged;
                toolbarContent.ItemVisibilityChanged += OnToolbarItemVisibilityChanged;
            }

        }

        protected override IEnumerable<ICommandItem> GetOverflowItems()
        {
            var headerViewModel = HeaderViewModel as DefaultHeaderViewModel;

            // When the header view model is not a DefaultHeaderViewModel, there are no overflow
            // items.
            return headerViewModel?.GetOverflowItems() ?? Enumerable.Empty<ICommandItem>();
        }

        #endregion

        #region Visibility Management

        public void InitializeVisibilities()
        {
            // Menu items are skipped because their visibility follows from the other items rather
            // than from their own marks.
            var headerItems = AllHeaderItems.Where(item => !item.IsMenu);

            foreach (var item in headerItems)
            {
                item.InitializeVisibility();
            }

            // From here on, item visibility events trigger recalculation; until now the flag is
            // false by default.
            _allowItemVisibilityChangeTriggers = true;
        }

        /// <summary>
        /// Resets every item to its default state and then redoes the width fit.
        /// </summary>
        public void RefreshVisibilities()
        {
            var headerItems = AllHeaderItems.Where(item => !item.IsMenu);

            foreach (var item in headerItems)
            {
                item.RefreshVisibility();
            }

            RecalculateItemVisibilities();
        }

        private void OnWidthChanged()
        {
            RecalculateItemVisibilities();
        }

        private void RecalculateItemVisibilities()
        {
            // The fit starts from all-visible so that items hidden at an earlier, narrower width
            // can reappear.
            MarkAllItemsVisible();

            var availableWidth = CalculateAvailableWidth();

            UpdateItemVisibilities(availableWidth);
        }

        private double CalculateAvailableWidth()
        {
            var usedWidth = _titleContent.MinWidth;

            usedWidth += GetTotalMarginWidthForToolbar(_viewToolbarContent);
            usedWidth += GetTotalMarginWidthForToolbar(_actionToolbarContent);

            // Clamped at zero. For example, Width 400 with a title minimum of 120 and margins of
            // 16 per toolbar leaves 248.
            return Math.Max(0.0, Width - usedWidth);
        }

        private double GetTotalMarginWidthForToolbar(DefaultHeaderToolbarContent toolbarContent)
        {
            // A toolbar that currently takes width reserves its outer and inner margins; an empty
            // one reserves only the form margin.
            return CalculateCurrentToolbarWidth(toolbarContent) > 0
                ? Dimensions.FormHeaderToolbarHorizontalOuterMargin + Dimensions.FormHeaderToolbarHorizontalInnerMargin
                : Dimensions.FormMargin;
        }

        private void UpdateItemVisibilities(double availableWidth)
        {
            var currentWidth = CalculateCurrentWidth();
            if (currentWidth > availableWidth)
            {
                var newWidth = currentWidth;
                var lastWidth = 0.0;

                // Hides one item at a time and measures again, because hiding an item can make the
                // overflow menu appear and add its width.
                while (newWidth > availableWidth)
                {
                    var headerItem = FindNextItemToHide();
                    if (headerItem == null)
                    {
                        break;
                    }

                    headerItem.MarkVisibility(false);

                    newWidth = CalculateCurrentWidth();

                    lastWidth = newWidth;
                }

                // If the width after hiding is not smaller than the width before, hiding gained
                // nothing (for example, the menu that appeared is as wide as what was hidden), so
                // all items are restored.
                if (lastWidth >= currentWidth)
                {
                    MarkAllItemsVisible();
                }
            }

            // Runs even when everything fits, so the all-visible marks from MarkAllItemsVisible
            // reach the widgets.
            ApplyVisibilities();
        }

        private void MarkAllItemsVisible()
        {
            var headerItems = AllHeaderItems.Where(item => !item.IsMenu);

            foreach (var headerItem in headerItems)
            {
                headerItem.MarkVisibility(true);
            }
        }

        private double CalculateCurrentWidth()
        {
            return CalculateCurrentToolbarWidth(_viewToolbarContent) + CalculateCurrentToolbarWidth(_actionToolbarContent);
        }

        private double CalculateCurrentToolbarWidth(DefaultHeaderToolbarContent toolbarContent)
        {
            // The menu's width is counted when its widget is already visible, or once as soon as
            // the first item that is hidden but shown in the menu is reached. For example,
            // favorite 40 visible, a second favorite hidden into the menu, and a menu of 30 give
            // 70.
            var menuItem = toolbarContent.Items.FirstOrDefault(item => item.IsMenu);

            var menuItemIsVisible = menuItem?.Widget.Visibility ?? false;

            double width = 0;

            foreach (var headerItem in toolbarContent.Items)
            {
                // && binds tighter than ||, so a menu item counts only while the menu is
                // considered visible.
                if (headerItem.Visible || headerItem.IsMenu && menuItemIsVisible)
                {
                    width += headerItem.Width;
                }
                else if (headerItem.VisibleInMenu && menuItem != null && !menuItemIsVisible)
                {
                    menuItemIsVisible = true;
                    width += menuItem.Width;
                }
            }

            return width;
        }

        private DefaultHeaderItem FindNextItemToHide()
        {
            return
                AllHeaderItems
                    .Where(item => item.Visible && item.Priority < int.MaxValue)
                    .OrderBy(item => item.Priority)
                    .FirstOrDefault();
        }

        private void ApplyVisibilities()
        {
            // Item visibility events raised while the marks are written back are ignored, so
            // applying results does not restart the calculation; the finally block turns triggers
            // back on even if an item throws.
            _allowItemVisibilityChangeTriggers = false;

            try
            {
                var headerItems = AllHeaderItems.Where(item => !item.IsMenu);

                foreach (var item in headerItems)
                {
                    item.ApplyVisibility();
                }
            }
            finally
            {
                _allowItemVisibilityChangeTriggers = true;
            }
        }

        #endregion

        #region Event Handling

        private void OnToolbarSizeChanged(object sender, EventArgs eventArgs)
        {
            RecalculateItemVisibilities();
        }

        /// <summary>
        /// Gate for OnToolbarItemVisibilityChanged; it is false until InitializeVisibilities and
        /// during ApplyVisibilities.
        /// </summary>
        private bool _allowItemVisibilityChangeTriggers;

        private void OnToolbarItemVisibilityChanged(object sender, EventArgs eventArgs)
        {
            if (!_allowItemVisibilityChangeTriggers)
            {
                return;
            }

            RecalculateItemVisibilities();
            // Raised after the refit so listeners see the overflow items in their new state.
            OnOverflowItemVisibilitiesChanged();
        }

        /// <summary>
        /// Detaches from both toolbars and unloads them before the base unload.
        /// </summary>
        public override void OnUnload()
        {
            if (_viewToolbarContent != null)
            {
                _viewToolbarContent.SizeChanged -= OnToolbarSizeChanged;
                _viewToolbarContent.ItemVisibilityChanged -= OnToolbarItemVisibilityChanged;
                _viewToolbarContent.OnUnload();
            }
            if (_actionToolbarContent != null)
            {
                _actionToolbarContent.SizeChanged -= OnToolbarSizeChanged;
                _actionToolbarContent.ItemVisibilityChanged -= OnToolbarItemVisibilityChanged;
                _actionToolbarContent.OnUnload();
            }

            base.OnUnload();
        }

        #endregion
    }
}
