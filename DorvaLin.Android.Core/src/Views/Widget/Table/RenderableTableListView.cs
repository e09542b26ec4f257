/*
 * Scrolling list of table rows whose items are drawn by a table renderer created in the
 * constructor. That renderer also serves as the list renderer, and the table view uses it for the
 * header and horizontal scrolling. An item decoration insets every row by the main margin on both
 * sides and reserves a one-pixel divider at its bottom. It draws the dividers and fills any space
 * below the last row with the table background colour. Items are clickable views with a drawable
 * background in place of the renderer's background.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using DorvaLin.Android.Core.Rendering.View.List;
using DorvaLin.Android.Core.Util;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.ViewModel.Widget.Table;
using DorvaLin.Core.Drawing;

namespace DorvaLin.Android.Core.Views.Widget.Table
{
    [Register("dorvaLin.android.core.views.widget.table.RenderableTableListView")]
    public sealed class RenderableTableListView : RenderableListViewBase<TableRowRenderer>
    {
        /// <summary>
        /// Decoration that draws the row dividers and the background filler described above.
        /// </summary>
        private class RenderableTableItemDecoration : RecyclerView.ItemDecoration
        {
            private const int DIVIDER_HEIGHT = 1;

            private readonly int _mainMargin;
            private readonly Paint _dividerPaint;
            /// <summary>
            /// Created on first use in OnDraw, only when there is empty space below the rows to
            /// fill.
            /// </summary>
            private Paint _backgroundPaint;

            public RenderableTableItemDecoration(Context context)
            {
                _mainMargin = context.ConvertPointsToPixels(Dimensions.MainMargin);
                _dividerPaint = new Paint { Color = Colors.ListWidgetDividerColor.ToAndroidColor(), StrokeWidth = 1 };
            }

            public override void GetItemOffsets (Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
            {
                // Reserves the horizontal margins and the divider's height below each item; OnDraw
                // paints the divider into that reserved pixel.
                outRect.Set(_mainMargin, 0, _mainMargin, DIVIDER_HEIGHT);
            }

            public override void OnDraw(Canvas canvas, RecyclerView parent, RecyclerView.State state)
            {
                canvas.Save();

                var childCount = parent.ChildCount;
                var bounds = new Rect();

                for(int i = 0; i < childCount; i++)
                {
                    // Null children are skipped, and bounds keeps the last drawn child's
                    // rectangle.
                    View child = parent.GetChildAt(i);
                    if (child == null)
                    {
                        continue;
                    }

                    // The decorated bounds include the offsets set in GetItemOffsets, so the
                    // divider's bottom line is the reserved divider pixel.
                    parent.GetDecoratedBoundsWithMargins(child, bounds);
            
                    canvas.DrawLine(bounds.Left + _mainMargin, bounds.Bottom - DIVIDER_HEIGHT, bounds.Right - _mainMargin, bounds.Bottom - DIVIDER_HEIGHT, _dividerPaint);
                }

                // After the loop, bounds is the last non-null child's rectangle. With no such
                // child it stays empty and nothing is filled. Otherwise the area from that child's
                // bottom to the list's measured height is painted, between the main margins.
                if (!bounds.IsEmpty && parent.MeasuredHeight > bounds.Bottom)
                {
                    if (_backgroundPaint == null)
                    {
                        _backgroundPaint = new Paint { Color = Colors.TableWidgetListBackground.ToAndroidColor() };
                    }

                    canvas.DrawRect(_mainMargin, bounds.Bottom, parent.MeasuredWidth - _mainMargin, parent.MeasuredHeight, _backgroundPaint);
                }
                
                canvas.Restore();
            }
        }
        
        public TableRenderer TableRenderer { get; }

        public RenderableTableListView(Context context, IAttributeSet attributeSet) : base(context, attributeSet)
        {
            TableRenderer = new TableRenderer();
            
            // The same instance is used both as the base list renderer and through the public
            // TableRenderer property.
            ListRenderer = TableRenderer;
            
            AddItemDecoration(new RenderableTableItemDecoration(Context));
        }

        protected override RenderableListItemView CreateListItemView()
        {
            return new RenderableListItemView(Context)
            {
                Background = ContextCompat.GetDrawable(Context, Resource.Drawable.ListWidgetItemBackground),
                Clickable = true,
                IgnoreRendererBackground = true
            };
        }

        protected override void CreateItemBindings(RenderableListItemView listItemView)
        {
        }

        protected override void OnDetachedFromWindow()
        {
            // Disposes the renderer created in the constructor before the base detach runs.
            TableRenderer?.Dispose();
            base.OnDetachedFromWindow();
        }
    }
}
