/*
 * Lays out header toolbar items in one row. Children added through SetChildren are measured at a
 * fixed height and placed left to right with no gaps, inset vertically by a margin within a header
 * height read from resources. OnMeasure and OnLayout both skip Gone children, so hidden items take
 * no space.
 */
using System.Linq;
using DorvaLin.Core.DSL.ViewModel.Widget.Header;
using DorvaLin.Core.DSL.Model.Form;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget.View;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Custom;
using Android.Runtime;
using FragmentManager = AndroidX.Fragment.App.FragmentManager;

namespace DorvaLin.Android.Core.Views.Widget.Header
{
    [WidgetViewForAttribute(typeof(ToolbarViewModel), FormState.Read, FormStyle.Default)]
    public class ToolbarView : ViewGroup, IChildOwnerWidgetView
    {
        private readonly int _headerHeight;
        private readonly int _itemVerticalMargin;

        public ToolbarView(Context context) : base(context)
        {
            _headerHeight = Resources.GetDimensionPixelSize(Resource.Dimension.FormHeaderHeight);
            _itemVerticalMargin = Resources.GetDimensionPixelSize(Resource.Dimension.FormHeaderItemVerticalMargin);
        }

        public void SetChildren(System.Collections.Generic.IEnumerable<ICrossWidgetView<View>> children)
        {
            foreach (var c in children.Select(child => child.PlatformView))
            {
                AddView(c);
            }
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // Example: a header of 56px with a margin of 8px gives items 40px tall.
            var itemHeight = _headerHeight - _itemVerticalMargin * 2;
            int width = 0;

            for (int i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);
                if (child.Visibility != ViewStates.Gone)
                {
                    // Each visible child gets that exact height and any width it asks for, so the
                    // parent's width spec is ignored and the row may be wider than offered.
                    child.Measure(MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified), 
                        MeasureSpec.MakeMeasureSpec(itemHeight, MeasureSpecMode.Exactly));
                    width += child.MeasuredWidth;
                }
            }

            // Height is always the full header height, and width is the sum of visible children's
            // widths.
            SetMeasuredDimension(width, _headerHeight);
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            // Children are placed relative to this view, so x starts at 0 and ignores the left
            // argument.
            var x = 0;
            // Starting at the margin centres the items vertically: 8 + 40 + 8 = 56.
            var y = _itemVerticalMargin;

            for (int i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);
                if (child.Visibility != ViewStates.Gone)
                {
                    LayoutView(child, x, y);
                    x += child.MeasuredWidth;
                }
            }
        }

        private void LayoutView(View view, int left, int top)
        {
            // Uses the size from OnMeasure, so a measure pass must have run before layout.
            view.Layout(left, top, left + view.MeasuredWidth, top + view.MeasuredHeight);
        }
    }
}
