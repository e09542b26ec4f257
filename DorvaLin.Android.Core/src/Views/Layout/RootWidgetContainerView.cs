/*
 * Hosts one root widget view inside a FrameLayout and decides how it is padded, sized and
 * scrolled. The constructor picks the container's own height, adds a 1x1 focusable placeholder,
 * and then places the widget. A scrollable widget is added directly with padding, and any other
 * widget goes into a FormScrollView, inside a padded FrameLayout when the margin is non-zero.
 * RequestedSize and ScrollerEnabled are applied to whichever of the ScrollView or the widget is
 * the direct child. OnMeasure passes measured sizes to widgets that implement
 * IRootAwareWidgetView<Size>, but only when the size has changed.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Widget;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Widget.Container;
using DorvaLin.Core.Framework.Widget.View;

using View = Android.Views.View;
using Size = DorvaLin.Android.Core.Util.Size;

namespace DorvaLin.Android.Core.Views.Layout
{
    public sealed class RootWidgetContainerView : FrameLayout
    {
        /// <summary>
        /// Only the Dialog popup style counts; other styles and null get the form margins used
        /// outside popups.
        /// </summary>
        private readonly bool _shownInPopup;
        private CrossSizeRequest _requestedSize;
        private IRootAwareWidgetView<Size> _rootAwareWidgetView;
        /// <summary>
        /// Null until the first measure, so the first OnMeasure always notifies the root-aware
        /// widget.
        /// </summary>
        private Size _lastKnownSize;

        public View RootWidgetView { get; private set; }
        public FormScrollView ScrollView { get; private set; }

        private bool _scrollerEnabled;

        public bool ScrollerEnabled
        {
            get => _scrollerEnabled;

            set
            {
                if (_scrollerEnabled == value)
                    return;

                _scrollerEnabled = value;
                UpdateScrollerEnabled();
            }
        }

        public CrossSizeRequest RequestedSize
        {
            get => _requestedSize;
            set
            {
                _requestedSize = value;
                UpdateRequestedSize();
            }
        }

        public int RootWidgetHeightLayoutParam { get; }

        public RootWidgetContainerView(Context context, View rootWidgetView, PopupStyle? popupStyle, bool autoHeight, bool scrollerEnabled, CrossSizeRequest requestedSize) : base(context)
        {
            _shownInPopup = popupStyle == PopupStyle.Dialog;
            // ScrollView does not exist yet, so this only stores the flag;
            // SetNonScrollableRootWidget applies it after creating the ScrollView.
            ScrollerEnabled = scrollerEnabled;
            // Assigning the field skips UpdateRequestedSize; the children's layout parameters
            // built in SetRootWidget read it through RequestedSize.
            _requestedSize = requestedSize;

            // Parsed as (not autoHeight and scrollable) or full-size: either case gets -1
            // (MatchParent), and everything else gets -2 (WrapContent). E.g. autoHeight true with
            // a scrollable, not full-size widget gives -2.
            if (!autoHeight && rootWidgetView is IScrollableWidgetView || rootWidgetView is IFullSizeRootWidgetView)
                RootWidgetHeightLayoutParam = -1;
            else
                RootWidgetHeightLayoutParam = -2;

            LayoutParameters = new ViewGroup.LayoutParams(LayoutParams.MatchParent, RootWidgetHeightLayoutParam);

            // Initial focus dummy view
            var focusView = new View(Context) { Clickable = true, Focusable = true, FocusableInTouchMode = true };
            focusView.SetBackgroundResource(global::Android.Resource.Color.Transparent);

            // Added before the root widget, so the focusable placeholder is the first child.
            AddView(focusView, 1, 1);
            SetRootWidget(rootWidgetView);
        }

        private void SetRootWidget(View rootWidgetView)
        {
            // A view can have only one parent, so the widget is detached from any earlier
            // container before AddView.
            var parentLayout = rootWidgetView.Parent as ViewGroup;
            parentLayout?.RemoveView(rootWidgetView);

            RootWidgetView = rootWidgetView;
            _rootAwareWidgetView = RootWidgetView as IRootAwareWidgetView<Size>;

            var formMargin = CalculateFormMargin(rootWidgetView);

            if (rootWidgetView is IScrollableWidgetView)
                SetScrollableRootWidget(rootWidgetView, formMargin);
            else
                SetNonScrollableRootWidget(rootWidgetView, formMargin);
        }

        /// <summary>
        /// Checks run in this order: full-size gives no margin; a dialog popup gives horizontal
        /// padding only, even for a scrollable widget; a scrollable widget gives none; anything
        /// else gets FormMargin on all sides. Width is used as the left and right padding, and
        /// Height as top and bottom.
        /// </summary>
        private Size CalculateFormMargin(View rootWidgetView)
        {
            if (rootWidgetView is IFullSizeRootWidgetView)
                return new Size(0, 0);

            if (_shownInPopup)
                return new Size(Resources.GetDimensionPixelSize(Resource.Dimension.PopupDialogPadding), 0);

            if (rootWidgetView is IScrollableWidgetView)
                return new Size(0, 0);

            var verticalMargin = Resources.GetDimensionPixelSize(Resource.Dimension.FormMargin);
            return new Size(verticalMargin, verticalMargin);
        }

        /// <summary>
        /// The widget scrolls by itself, so the margin becomes its own padding and it gets the
        /// requested-size layout parameters directly.
        /// </summary>
        private void SetScrollableRootWidget(View rootWidgetView, Size margin)
        {
            if (rootWidgetView == null)
                return;

            rootWidgetView.SetPadding(margin.Width, margin.Height, margin.Width, margin.Height);
            rootWidgetView.LayoutParameters = CreateLayoutParameters();

            AddView(rootWidgetView);
        }

        private void SetNonScrollableRootWidget(View rootWidgetView, Size margin)
        {
            // Defaults to false when the widget is not an ILayoutableContainerView or has no
            // layouter.
            var measureWithVisibleSize = (rootWidgetView as ILayoutableContainerView)?.Layouter?.LayoutDependsOnVisibleSize ?? false;
            ScrollView = new FormScrollView(Context) { LayoutParameters = CreateLayoutParameters(), MeasureWithVisibleSize = measureWithVisibleSize };

            // ReSharper disable once UseNullPropagation
            if (rootWidgetView != null)
                ScrollView.AddView(WrapScrollViewContent(rootWidgetView, margin));

            AddView(ScrollView);

            UpdateScrollerEnabled();
        }

        private View WrapScrollViewContent(View rootWidgetView, Size margin)
        {
            // With no margin the widget becomes the scroll content itself, without a wrapper.
            if (margin.Width == 0 && margin.Height == 0)
                return rootWidgetView;

            var wrapper = new FrameLayout(Context) { LayoutParameters = new ViewGroup.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent) };
            wrapper.SetPadding(margin.Width, margin.Height, margin.Width, margin.Height);
            wrapper.AddView(rootWidgetView);

            return wrapper;
        }

        /// <summary>
        /// Does nothing for scrollable widgets, which have no ScrollView.
        /// </summary>
        private void UpdateScrollerEnabled()
        {
            if (ScrollView != null)
                ScrollView.ScrollerEnabled = ScrollerEnabled;
        }

        private ViewGroup.LayoutParams CreateLayoutParameters()
        {
            CalculateLayoutParameters(out var horizontalLayoutParam, out var verticalLayoutParam);

            return new ViewGroup.LayoutParams(horizontalLayoutParam, verticalLayoutParam);
        }

        /// <summary>
        /// Each axis is handled on its own: an Exact request gives a pixel size, and anything else,
        /// including a null RequestedSize, gives MatchParent.
        /// </summary>
        private void CalculateLayoutParameters(out int horizontalLayoutParam, out int verticalLayoutParam)
        {
            var widthSpecified = TryGetSpecifiedNativeDimension(RequestedSize?.Width, out var nativeWidth);

            if (widthSpecified)
                horizontalLayoutParam = nativeWidth;
            else
                horizontalLayoutParam = LayoutParams.MatchParent;

            var heightSpecified = TryGetSpecifiedNativeDimension(RequestedSize?.Height, out var nativeHeight);

            if (heightSpecified)
                verticalLayoutParam = nativeHeight;
            else
                verticalLayoutParam = LayoutParams.MatchParent;
        }

        /// <summary>
        /// Only an Exact request gives a fixed pixel size; any other mode or no request leads to
        /// MatchParent.
        /// </summary>
        private bool TryGetSpecifiedNativeDimension(CrossDimensionRequest? dimensionRequest, out int nativeDimension)
        {
            if (dimensionRequest != null && dimensionRequest.Value.Mode == CrossDimensionRequestMode.Exact)
            {
                nativeDimension = Context.ConvertPointsToPixels(dimensionRequest.Value.Value);

                return true;
            }

            nativeDimension = 0;

            return false;
        }

        private void UpdateRequestedSize()
        {
            // Targets the same direct child that CreateLayoutParameters sized: the ScrollView when
            // it exists, otherwise the root widget. It returns early when neither has parameters
            // yet.
            var layoutParameters = (ScrollView != null) ? ScrollView.LayoutParameters : RootWidgetView?.LayoutParameters;

            if (layoutParameters == null)
                return;

            // The existing parameters object is changed and then assigned back, so the new width
            // and height are applied through the LayoutParameters setter.
            CalculateLayoutParameters(out var horizontalLayoutParam, out var verticalLayoutParam);
            layoutParameters.Width = horizontalLayoutParam;
            layoutParameters.Height = verticalLayoutParam;

            if (ScrollView != null)
            {
                ScrollView.LayoutParameters = layoutParameters;
            }
            else
            {
                if (RootWidgetView != null)
                    RootWidgetView.LayoutParameters = layoutParameters;
            }
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            if (_rootAwareWidgetView != null)
            {
                var newSize = new Size(MeasureSpec.GetSize(widthMeasureSpec), MeasureSpec.GetSize(heightMeasureSpec));

                // Only the sizes from the measure specs are compared; a repeated measure at the
                // same size does not call OnRootSizeChanged again.
                if (_lastKnownSize == null || newSize.Width != _lastKnownSize.Width || newSize.Height != _lastKnownSize.Height)
                {
                    _rootAwareWidgetView?.OnRootSizeChanged(newSize);
                    _lastKnownSize = newSize;
                }
            }

            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
        }
    }
}
