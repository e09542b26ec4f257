/*
 * Holds cross-platform child views and hands their measuring and placement to an ILayouter,
 * converting between Android pixels and the layouter's point units. Callers pass children through
 * SetChildren or CreateAndSetChildren, which add the platform views again and give them to the
 * current layouter. Assigning a new layouter later sends it the stored children. OnMeasure builds
 * a size spec from the Android measure specs. When the layouter depends on the visible size,
 * OnMeasure works that size out from the parent size reported by OnParentSizeChanged, from the
 * measure specs, or from a spec set by SetNextMeasureSizeSpec. Detaching from the window releases
 * the layouter and the stored children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Widget;
using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Container;
using DorvaLin.Core.Framework.Widget.Container.Layouter;
using DorvaLin.Core.Framework.Widget.View;
using Size = DorvaLin.Android.Core.Util.Size;
using Rect = Android.Graphics.Rect;

namespace DorvaLin.Android.Core.Views.Custom
{
    [Register("dorvaLin.android.core.views.custom.LayoutableContainerView")]
    public class LayoutableContainerView : ViewGroup, ILayoutableContainerView, IAutoWidthCapableView
    {
        #region Private mebers

        /// <summary>
        /// Null until the first SetChildren call, and replaced by an empty array on detach.
        /// </summary>
        private ICrossView<global::Android.Views.View>[] _childViews;
        /// <summary>
        /// Read only as a fallback in CalculateVisibleSize and never cleared, so one call affects
        /// all later measure passes.
        /// </summary>
        private CrossSizeSpec? _nextMeasureSizeSpec;
        private ILayouter _layouter;
        /// <summary>
        /// In pixels. It stays 0x0 until OnParentSizeChanged reports a positive height.
        /// </summary>
        private Size _parentVisibleSize = new Size(0, 0);

        #region Properties

        public ILayouter Layouter
        {
            get { return _layouter; }
            set
            {
                // A non-null layouter immediately receives any children already set. Assigning
                // null only drops the reference.
                _layouter = value;
                OnLayouterChanged();
            }
        }

        protected IEnumerable<ICrossView<global::Android.Views.View>> ChildViews
        {
            get { return _childViews; }
        }

        public bool AutoWidth { get; set; }

        #endregion

        #endregion

        #region Contructor

        public LayoutableContainerView(Context context) : base(context)
        {
        }

        public LayoutableContainerView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        #endregion

        #region Public methods

        public void CreateAndSetChildren(IEnumerable<IWidgetViewModel> childWidgetViewModels, Func<IWidgetViewModel, global::Android.Views.View> childViewCreateFunc)
        {
            // ToArray runs the callback once per view model, in order, before any view is removed
            // or added.
            var crossWidgetViews =
                childWidgetViewModels.Select(childViewModel =>
                        new CrossWidgetView(childViewModel, childViewCreateFunc(childViewModel)))
                    .ToArray();

            SetChildren(crossWidgetViews);
        }

        public void CreateAndSetChildren(IEnumerable<IBaseViewModel> childViewModels, Func<IBaseViewModel, global::Android.Views.View> childViewCreateFunc)
        {
            var crossViews =
                childViewModels.Select(childViewModel => CrossView.Create(childViewCreateFunc(childViewModel)))
                    .ToArray();
            SetChildren(crossViews);
        }

        public void SetChildren(IEnumerable<ICrossWidgetView<global::Android.Views.View>> children)
        {
            SetChildren(children.Cast<ICrossView<global::Android.Views.View>>());
        }

        public void SetChildren(IEnumerable<ICrossView<global::Android.Views.View>> children)
        {
            // Existing views are removed first, so each call replaces the children instead of
            // appending to them.
            RemoveAllViews();
            _childViews = children.ToArray();

            foreach (var childView in _childViews.Select(child => child.PlatformView))
            {
                // Passing true keeps each addition from requesting a layout, and a single
                // RequestLayout follows once the layouter has the new contents.
                AddViewInLayout(childView, -1, new LayoutParams(0, 0), true);
            }

            Layouter?.SetContents(this, _childViews);

            RequestLayout();
        }

        public void SetNextMeasureSizeSpec(CrossSizeSpec sizeSpec)
        {
            _nextMeasureSizeSpec = sizeSpec;
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // Only the width spec carries the AutoWidth flag into the conversion.
            var availableSize = new CrossSizeSpec(
                GraphicsPrimitiveExtensions.ToCrossDimensionSpec(widthMeasureSpec, Context, AutoWidth),
                GraphicsPrimitiveExtensions.ToCrossDimensionSpec(heightMeasureSpec, Context));

            var internallyVisibleSize = CalculateVisibleSize(widthMeasureSpec, heightMeasureSpec,
                out var abortLayout);
            if (abortLayout)
            {
                // A 0x0 size is reported while the visible size is unknown. A later pass tries
                // again once the parent size or the specs supply one.
                SetMeasuredDimension(0, 0);
                return;
            }

            // Without a layouter the view measures CrossSize.Empty.
            var measuredSize =
                Layouter?.Measure(availableSize, internallyVisibleSize) ??
                CrossSize.Empty;

            // The layouter answers in points, which are converted back to pixels here.
            SetMeasuredDimension(Context.ConvertPointsToPixels(measuredSize.Width),
                Context.ConvertPointsToPixels(measuredSize.Height));
        }

        /// <summary>
        /// Returns the visible area in points, starting from the reported parent size. The
        /// fallbacks are consulted only when the layouter sets LayoutDependsOnVisibleSize and
        /// either dimension is not positive. In every other case the parent size is returned
        /// unchanged, even when it is 0x0.
        /// </summary>
        private CrossSize CalculateVisibleSize(int widthMeasureSpec, int heightMeasureSpec, out bool abortLayout)
        {
            // Order of fallbacks for one dimension: keep an already positive value, else use the
            // pixel size of a spec that is not Unspecified, converted to points. Failing both,
            // take the dimension of the stored spec if its mode is Exact, else return 0. Example:
            // width 0 with an Exactly 720 px spec becomes 720 px in points, while an Unspecified
            // height falls through to the stored spec.
            double GetFinalVisibleDimension(double visibleDimension, int dimensionMeasureSpec, CrossDimensionSpec availableDimensionSpec)
            {
                if (visibleDimension > 0d)
                {
                    return visibleDimension;
                }

                var measureModeDimension = MeasureSpec.GetMode(dimensionMeasureSpec);
                if (measureModeDimension != MeasureSpecMode.Unspecified)
                {
                    var size = MeasureSpec.GetSize(dimensionMeasureSpec);
                    if (size > 0)
                    {
                        return Context.ConvertPixelsToPoints(size);
                    }
                }
                
                if (availableDimensionSpec != null && availableDimensionSpec.Mode == CrossDimensionSpecMode.Exact)
                {
                    if (availableDimensionSpec.Dimension > 0d)
                    {
                        return availableDimensionSpec.Dimension;
                    }
                }

                return 0d;
            }
            
            abortLayout = false;
            double internallyVisibleWidth = Context.ConvertPixelsToPoints(_parentVisibleSize.Width);
            double internallyVisibleHeight = Context.ConvertPixelsToPoints(_parentVisibleSize.Height);
            
            if (Layouter is {LayoutDependsOnVisibleSize: true})
            {
                // A dimension that is already positive comes back unchanged from
                // GetFinalVisibleDimension, so only the missing one is replaced.
                if (internallyVisibleWidth <= 0 || internallyVisibleHeight <= 0)
                {
                    //If no size for layout is available, than is time to use sizeSpec given from parent
                    internallyVisibleWidth = GetFinalVisibleDimension(internallyVisibleWidth, widthMeasureSpec, _nextMeasureSizeSpec?.WidthSpec);
                    internallyVisibleHeight = GetFinalVisibleDimension(internallyVisibleHeight, heightMeasureSpec, _nextMeasureSizeSpec?.HeightSpec);
                    //if it is still not available, wait for another pass, so leave dimesions as they are
                    if (internallyVisibleWidth <= 0 || internallyVisibleHeight <= 0)
                    {
                        // Abort when either dimension is still not positive after all fallbacks.
                        abortLayout = true;
                        return CrossSize.Empty;
                    }
                }
            }
            return new CrossSize(internallyVisibleWidth, internallyVisibleHeight);

        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            // The view's bounds in its parent's coordinates, converted to points.
            Layouter?.Layout(new Rect(l, t, r, b).ToCrossRect(Context));
        }

        public void OnParentSizeChanged(Size parentSize)
        {
            // Reports with a height that is not positive are ignored, so the last such report is
            // kept. A zero width with a positive height is still stored.
            if (parentSize.Height <= 0) return;
            _parentVisibleSize = parentSize;
        }

        #endregion

        #region Private methods

        private void OnLayouterChanged()
        {
            if (_childViews != null)
            {
                Layouter?.SetContents(this, _childViews);
            }
        }

        #endregion

        #region ILayoutableContainerView

        public void TriggerLayout()
        {
            RequestLayout();
        }

        #endregion

        protected override void OnDetachedFromWindow()
        {
            // Contents are reset before the layouter is dropped. Assigning null calls
            // OnLayouterChanged, which then has no layouter to send the children to.
            Layouter?.ResetContents(this);
            Layouter = null;
            // An empty array rather than null, so a layouter assigned later receives empty
            // contents.
            _childViews = Array.Empty<ICrossView<global::Android.Views.View>>();
            base.OnDetachedFromWindow();
        }
    }
}
