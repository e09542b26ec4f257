/*
 * Wraps one header toolbar widget with the priority and the measured width that
 * DefaultHeaderContent uses to fit the toolbars, plus an optional MenuWidget shown in the overflow
 * menu when the toolbar copy is hidden. Visibility has two layers: _defaultVisible, captured at
 * initialization, and a _responsiveVisible mark set by the layout pass. ApplyVisibility pushes the
 * mark to the widget and its inverse to MenuWidget. MarkVisibility, RefreshVisibility and
 * ApplyVisibility do nothing until InitializeVisibility has run. Widget visibility and size events
 * are re-raised as VisibilityChanged and WidthChanged.
 */
using System;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Header
{
    public class DefaultHeaderItem
    {
        #region Constructors

        public DefaultHeaderItem(WidgetViewModel widget, int priority)
        {
            Widget = widget;
            Priority = priority;

            // Optional capabilities; each field stays null when the widget does not implement the
            // interface, and the code falls back to setting Widget.Visibility directly.
            _dynamicSizedWidget = widget as IDefaultHeaderDynamicSizedItem;
            _responsiveWidget = widget as IDefaultHeaderResponsiveItem;

            if (_dynamicSizedWidget != null)
            {
                _dynamicSizedWidget.ItemSizeChanged += OnItemSizeChanged;
            }

            Widget.VisibilityChanged += OnItemVisibilityChanged;

            var customItem = widget as IToolbarItemWithCustomCommandItem;
            if (customItem != null)
            {
                customItem.CommandItemVisibilityChanged += OnCustomItemVisibilityChanged;
            }
        }

        #endregion

        #region Public Properties

        public WidgetViewModel Widget { get; }
        public WidgetViewModel MenuWidget { get; set; }

        /// <summary>
        /// Held weakly so the view model does not keep the view alive; the getter returns null once
        /// the view is collected.
        /// </summary>
        private WeakReference<IDefaultHeaderItemView> _view;

        public IDefaultHeaderItemView View
        {
            get
            {
                IDefaultHeaderItemView view = null;

                return _view != null && _view.TryGetTarget(out view)
                    ? view
                    : null;
            }
            set
            {
                if (value == null)
                {
                    _view = null;
                }
                else
                {
                    _view = new WeakReference<IDefaultHeaderItemView>(value);
                }

                // Assigning a view re-measures the item; clearing it keeps the last measured
                // Width.
                UpdateWidth();
            }
        }

        public bool IsMenu { get; set; }

        public int Priority { get; }

        #endregion

        #region Visibility Management

        private readonly IDefaultHeaderDynamicSizedItem _dynamicSizedWidget;
        private readonly IDefaultHeaderResponsiveItem _responsiveWidget;

        private bool _initialized;

        private bool _defaultVisible;
        private bool? _responsiveVisible;

        /// <summary>
        /// An item hidden by default is never visible. Otherwise the layout mark, when set,
        /// overrides the widget's own visibility.
        /// </summary>
        public bool Visible => _defaultVisible && (_responsiveVisible ?? Widget.Visibility);

        /// <summary>
        /// The item counts toward the menu only if it is visible by default and its menu copy is
        /// currently shown.
        /// </summary>
        public bool VisibleInMenu => _defaultVisible && (MenuWidget?.Visibility ?? false);

        public event EventHandler VisibilityChanged;

        public void InitializeVisibility()
        {
            _initialized = true;

            _responsiveVisible = null;
            _responsiveWidget?.InitializeResponsiveness();

            // The default is captured after responsiveness is initialized, so it reflects the
            // widget's reset state.
            _defaultVisible = Widget.Visibility;

            if (MenuWidget != null)
            {
                // The menu copy starts hidden until the layout hides the toolbar copy.
                MenuWidget.Visibility = false;
            }
        }

        public void RefreshVisibility()
        {
            if (!_initialized)
            {
                return;
            }

            _responsiveVisible = null;

            // Responsive widgets reset themselves and their visibility becomes the new default;
            // plain widgets are restored to the stored default instead.
            if (_responsiveWidget != null)
            {
                _responsiveWidget.ResetResponsiveness();
                _defaultVisible = Widget.Visibility;
            }
            else
            {
                Widget.Visibility = _defaultVisible;
            }

            if (MenuWidget != null)
            {
                MenuWidget.Visibility = false;
            }
        }

        public void MarkVisibility(bool visible)
        {
            if (!_initialized)
            {
                return;
            }

            // Only records the mark; nothing changes on screen until ApplyVisibility.
            _responsiveVisible = visible;
        }

        public void ApplyVisibility()
        {
            // Without a mark from the layout pass, there is nothing to apply.
            if (!_responsiveVisible.HasValue || !_initialized)
            {
                return;
            }

            if (_responsiveWidget != null)
            {
                _responsiveWidget.SetResponsiveVisible(_responsiveVisible.Value);
            }
            else
            {
                Widget.Visibility = _responsiveVisible.Value;
            }

            if (MenuWidget != null)
            {
                // The menu copy shows only for an item that is visible by default but hidden on
                // the toolbar.
                MenuWidget.Visibility = _defaultVisible && !_responsiveVisible.Value;
            }
        }

        private void OnItemVisibilityChanged(object sender, VisibilityChangedArgs args)
        {
            VisibilityChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnCustomItemVisibilityChanged(object sender, EventArgs eventArgs)
        {
            VisibilityChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Width Management

        public double Width { get; set; }
        public event EventHandler WidthChanged;

        private void OnItemSizeChanged(object sender, EventArgs eventArgs)
        {
            UpdateWidth();

            WidthChanged?.Invoke(this, EventArgs.Empty);
        }

        private void UpdateWidth()
        {
            var view = View;

            // Without a live view, Width keeps its previous value.
            if (view != null)
            {
                Width = view.Measure();
            }
        }

        #endregion

        public void OnUnload()
        {
            if (_dynamicSizedWidget != null)
            {
                _dynamicSizedWidget.ItemSizeChanged -= OnItemSizeChanged;
            }

            Widget.VisibilityChanged -= OnItemVisibilityChanged;
        }
    }
}
