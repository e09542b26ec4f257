/*
 * Lays out a product's quantity controls in one row of fixed height. The minus button, quantity
 * field, plus button and unit label run left to right, and the add button sits at the right edge.
 * Children are looked up once inflation finishes, and any child the layout lacks stays null and is
 * skipped during both measure and layout. Measuring gives the buttons and quantity field their
 * sizes first, and the unit label only gets the width that remains.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using DorvaLin.Android.Core.Util;
using Dimensions = DorvaLin.Core.Base.Resource.Dimensions;

namespace DorvaLin.Android.Core.Views.Widget.Internal.ProductCatalog
{
    /// <summary>
    /// The registered Java name lets layout XML refer to this class by name.
    /// </summary>
    [Register("dorvaLin.android.core.views.widget.internal.ProductCatalogListItemControls")]
    public class ProductCatalogListItemControls : ViewGroup
    {
        public Button MinusButtonView { get; private set; }
        public Button PlusButtonView { get; private set; }
        public EditText QuantityEditView { get; private set; }
        public TextView UnitLabelView { get; private set; }
        public Button AddButtonView { get; private set; }

        public ProductCatalogListItemControls(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// The children are declared in layout XML, so the lookups wait until inflation has
        /// finished. Until then every property is null.
        /// </summary>
        protected override void OnFinishInflate()
        {
            base.OnFinishInflate();

            MinusButtonView = FindViewById<Button>(Resource.Id.productCatalogMinusButton);
            PlusButtonView = FindViewById<Button>(Resource.Id.productCatalogPlusButton);
            QuantityEditView = FindViewById<EditText>(Resource.Id.productCatalogNumberEditText);
            UnitLabelView = FindViewById<TextView>(Resource.Id.productCatalogUnitLabel);
            AddButtonView = FindViewById<Button>(Resource.Id.productCatalogAddButton);
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int newWidth = 0;

            // Every child gets this height, converted from points to pixels, and heightMeasureSpec
            // is not consulted.
            int height = Context.ConvertPointsToPixels(Dimensions.ProductCatalogControlHeight);
            var minEditWidth = Context.ConvertPointsToPixels(Dimensions.ProductCatalogControlQuantityEditMinWidth);
            var wrapSpec = MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
            var childHeightMeasureSpec = MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.Exactly);

            // Measures one child with the given width spec and the shared exact height, then
            // returns its measured width. A null child adds 0.
            int MeasureChildView(View view, int viewWidthMeasureSpec)
            {
                if (view == null)
                {
                    return 0;
                }

                view.Measure(viewWidthMeasureSpec, childHeightMeasureSpec);
                return view.MeasuredWidth;
            }

            // The minus and plus buttons share one exact width.
            var buttonWidthMeasureSpec =
                MeasureSpec.MakeMeasureSpec(
                    Context.ConvertPointsToPixels(Dimensions.ProductCatalogControlQuantityButtonWidth),
                    MeasureSpecMode.Exactly);
            newWidth += MeasureChildView(MinusButtonView, buttonWidthMeasureSpec);
            newWidth += MeasureChildView(PlusButtonView, buttonWidthMeasureSpec);
            // The add button is measured with no width limit, so it takes its natural width.
            newWidth += MeasureChildView(AddButtonView, wrapSpec);

            if (QuantityEditView != null)
            {
                //measure with unspecified width to calculate the optimal width
                QuantityEditView.Measure(wrapSpec, childHeightMeasureSpec);
                // The field is measured a second time at exactly the larger of its natural width
                // and the minimum. For example, a natural width of 30px with a 48px minimum gives
                // 48px, while a natural width of 60px stays 60px.
                var editWidthMeasureSpec = MeasureSpec.MakeMeasureSpec(
                    System.Math.Max(QuantityEditView.MeasuredWidth, minEditWidth), MeasureSpecMode.Exactly);
                QuantityEditView.Measure(editWidthMeasureSpec, childHeightMeasureSpec);
                newWidth += QuantityEditView.MeasuredWidth;
            }

            int measuredWidth = MeasureSpec.GetSize(widthMeasureSpec);
            MeasureSpecMode widthMode = MeasureSpec.GetMode(widthMeasureSpec);

            // With a bounded spec the unit label only gets the space left after the fixed-size children, floored at 0.
            // For example, a 300px spec with 250px already used leaves it at most 50px.
            var widthLimit = widthMode == MeasureSpecMode.Unspecified
                ? wrapSpec
                : MeasureSpec.MakeMeasureSpec(System.Math.Max(0, measuredWidth - newWidth), MeasureSpecMode.AtMost);

            // The label is measured last so that it can use only what the other children left
            // over.
            newWidth += MeasureChildView(UnitLabelView, widthLimit);

            // With an Exactly spec the view takes the full given width, otherwise it uses the
            // content width, capped at the spec size unless the mode is Unspecified, where the
            // spec size may be 0.
            var horizontalContentBoundary = widthMode == MeasureSpecMode.Exactly
                ? measuredWidth
                : widthMode == MeasureSpecMode.Unspecified ? newWidth : System.Math.Min(measuredWidth, newWidth);
            // The height is always the fixed control height.
            SetMeasuredDimension(horizontalContentBoundary, height);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            // Children are placed from the view's own left edge, in its local coordinates, with
            // the top at 0.
            int currentX = 0;

            void LayoutChildView(View view)
            {
                if (view == null)
                {
                    return;
                }

                // Each child gets exactly its measured size, and then the cursor moves right by
                // that width.
                view.Layout(currentX, 0, currentX + view.MeasuredWidth, view.MeasuredHeight);
                currentX += view.MeasuredWidth;
            }

            // Placement order is minus, quantity, plus, label, which differs from the order of
            // measuring.
            LayoutChildView(MinusButtonView);
            LayoutChildView(QuantityEditView);
            LayoutChildView(PlusButtonView);
            LayoutChildView(UnitLabelView);

            if (AddButtonView != null)
            {
                // r - l is this view's laid-out width. For example, with a width of 400px and an
                // 80px add button, the button starts at x = 320.
                var measuredWidth = r - l;
                currentX = measuredWidth - AddButtonView.MeasuredWidth;
                LayoutChildView(AddButtonView);
            }
        }
    }
}
