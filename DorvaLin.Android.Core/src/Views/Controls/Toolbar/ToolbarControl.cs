/*
 * A horizontal stack panel that shows a bar of toolbar items with a one-pixel line along its
 * bottom edge. Assigning Items clears all child views and builds a new view for each item, chosen
 * by the item's interface. Items of unknown kinds are skipped. Spacing, fixed item height, padding
 * and border colour come from the shared Dimensions and Colors resources during initialization,
 * which every constructor runs.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Controls.Panel;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Controls.Toolbar;
using DorvaLin.Core.Base.Resource;

namespace DorvaLin.Android.Core.Views.Controls.Toolbar
{
    [Register("dorvaLin.android.core.views.controls.toolbar.ToolbarControl")]
    public class ToolbarControl : StackPanelControl, ICrossToolbarControl
    {
        private Paint _bottomBorderPaint;

        /// <summary>
        /// Every assignment rebuilds the children completely, even when the same collection is set
        /// again.
        /// </summary>
        private IReadOnlyCollection<ICrossToolbarItem> _items;
        public IReadOnlyCollection<ICrossToolbarItem> Items
        {
            get => _items;
            set
            {
                _items = value;
                UpdateItemViews();
            }
        }

        public ToolbarControl(Context context) : base(context)
        {
            Initialize();
        }

        public ToolbarControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public ToolbarControl(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Initialize();
        }

        private void Initialize()
        {
            // A ViewGroup skips OnDraw by default. Without this call the bottom border would never
            // be drawn.
            SetWillNotDraw(false);

            ItemSpacing = (float)Dimensions.ToolbarControlItemSpacing;
            FixedItemDimension = Context.ConvertPointsToPixels(Dimensions.ToolbarControlItemHeight);
            Orientation = LayoutOrientation.Horizontal;

            // One extra unit is added to the bottom padding so that the border line has room below
            // the items and is not covered by them.
            this.SetPadding(new CrossThickness(Dimensions.ToolbarControlPadding.Left, Dimensions.ToolbarControlPadding.Top, Dimensions.ToolbarControlPadding.Right, Dimensions.ToolbarControlPadding.Bottom + 1));

            _bottomBorderPaint = new Paint
            {
                Color = Colors.ToolbarControlBorderColor.ToAndroidColor(),
                StrokeWidth = 1
            };
        }


        protected override void OnDraw(global::Android.Graphics.Canvas canvas)
        {
            base.OnDraw(canvas);

            // The line is drawn at the top of the bottom padding. For example, a height of 50 with
            // PaddingBottom 5 draws at y = 45, across the full width.
            canvas.DrawLine(0, canvas.Height - PaddingBottom, canvas.Width, canvas.Height - PaddingBottom, _bottomBorderPaint);
        }

        private void UpdateItemViews()
        {
            // Remove all views and populate it again
            RemoveAllViews();

            // A null Items yields no children. Items whose CreateItemView result is null are
            // filtered out.
            var itemViews = Items?.Select(CreateItemView).Where(view => view != null) ?? Enumerable.Empty<View>();
            foreach (var itemView in itemViews)
            {
                // Index -1 appends the view. Passing true suppresses a layout request for each
                // add, so the single RequestLayout below covers the whole rebuild.
                AddViewInLayout(itemView, -1, new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent), true);
            }
            RequestLayout();
        }

        /// <summary>
        /// The first matching case wins. An item implementing both the toggle and action interfaces
        /// becomes a toggle view.
        /// </summary>
        private View CreateItemView(ICrossToolbarItem item)
        {
            switch (item)
            {
                case ICrossToolbarToggleItem toggleItem:
                    return new ToolbarToggleItemView(Context, toggleItem);
                case ICrossToolbarActionItem actionItem:
                    return new ToolbarActionItemView(Context, actionItem);
                case ICrossToolbarSeparatorItem separatorItem:
                    return new ToolbarSeparatorItemView(Context, separatorItem);
                default:
                    return null;
            }
        }
    }
}
