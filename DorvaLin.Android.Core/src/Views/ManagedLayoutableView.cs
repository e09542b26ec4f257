/*
 * Adapts Android's pixel-based measure and layout passes to a subclass contract in cross-platform
 * sizes and specs, which subclasses implement through the abstract OnMeasure(CrossSizeSpec) and
 * OnLayout(CrossSize). The sealed native OnMeasure and the OnLayout override convert native specs
 * and rects into those types. MeasureManaged and LayoutManaged let managed callers drive the
 * passes directly. They store the exact cross spec and size in fields, so the native callbacks use
 * those values instead of converting pixels back. These fields are never cleared in this class, so
 * once set they win over the native arguments on every later pass.
 */
namespace DorvaLin.Android.Core.Views
{
    using global::Android.Content;
    using global::Android.Graphics;
    using global::Android.Util;
    using global::Android.Views;

    using DorvaLin.Android.Core.Util;
    using DorvaLin.Core.Framework.Common.Geometry;
    using DorvaLin.Core.Framework.Common.View;

    public abstract class ManagedLayoutableView : ViewGroup, IAutoWidthCapableView
    {
        private CrossSizeSpec? _measureSizeSpec;
        private CrossSize? _layoutSize;

        protected ManagedLayoutableView(Context context) : base(context)
        {
        }

        protected ManagedLayoutableView(Context context, IAttributeSet attributeSet) : base(context, attributeSet)
        {
        }

        protected sealed override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // The stored spec from MeasureManaged takes priority; otherwise both native specs are
            // converted, and only the width conversion receives AutoWidth.
            var crossMeasureSpec = _measureSizeSpec ?? new CrossSizeSpec(
               GraphicsPrimitiveExtensions.ToCrossDimensionSpec(widthMeasureSpec, Context, AutoWidth),
               GraphicsPrimitiveExtensions.ToCrossDimensionSpec(heightMeasureSpec, Context));

            // The subclass answers in cross units, and that answer is converted back to pixels for
            // SetMeasuredDimension.
            var nativeSize = OnMeasure(crossMeasureSpec).ToNativeSize(Context);
            SetMeasuredDimension(nativeSize.Width, nativeSize.Height);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            // Only the size reaches the subclass; the rect's position is dropped after converting
            // the native bounds.
            var size = _layoutSize 
                ?? new Rect(l, t, r, b).ToCrossRect(Context).Size;

            OnLayout(size);
        }
        
        public bool AutoWidth { get; set; }

        public CrossSize MeasureManaged(CrossSizeSpec sizeSpec)
        {
            // Stored before Measure, so an OnMeasure that Measure triggers sees the exact cross
            // spec rather than a pixel round trip.
            _measureSizeSpec = sizeSpec;

            Measure(sizeSpec.WidthSpec.ToNativeDimensionSpec(Context), sizeSpec.HeightSpec.ToNativeDimensionSpec(Context));
            // The result is read back from the native measured pixels and converted to points, so
            // it reflects what OnMeasure actually set.
            return new CrossSize(
                Context.ConvertPixelsToPoints(MeasuredWidth), Context.ConvertPixelsToPoints(MeasuredHeight));
        }

        public void LayoutManaged(CrossRect rect)
        {
            // Kept for OnLayout, which Layout may call, so the subclass receives the caller's
            // exact size.
            _layoutSize = rect.Size;
            var nativeRect = rect.ToNativeRect(Context);
            Layout(nativeRect.Left, nativeRect.Top, nativeRect.Right, nativeRect.Bottom);
        }

        protected abstract CrossSize OnMeasure(CrossSizeSpec sizeSpec);

        protected abstract void OnLayout(CrossSize size);
    }
}
