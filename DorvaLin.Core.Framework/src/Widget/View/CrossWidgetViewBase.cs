using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.View;

namespace DorvaLin.Core.Framework.Widget.View
{
    /// <summary>
    /// A base implementation of a cross widget view that supports widgets that request
    /// an exact horizontal and/or vertical size.
    /// This allows the widget to specify its size shall be exactly around the needs of its contents,
    /// even if the view would otherwise not shrink below a certain size.
    /// </summary>
    public abstract class CrossWidgetViewBase<TPlatformWidgetView> : ICrossWidgetView<TPlatformWidgetView>
    {
        // Provide a heuristic height for filler widgets in the measure phase.
        // On Android the MATCH_PARENT (AT_MOST <available size>) flags would otherwise cause
        // the width and height to fill the entire screen. On other platforms filler widgets
        // might not get stretched, thus we can return some arbitrary useful size to get more
        // consistency across platforms.
        private const int AUTOMATIC_FILLER_HEIGHT = 300;

        /// <summary>
        /// Fixed at construction, so a view model that only later becomes resizable is never
        /// treated as resizable.
        /// </summary>
        private readonly bool _widgetCanRequestSize;
        private CrossSize? _requestedSize;
        private CrossSize? _automaticFillerSize;

        #region Widget size requests

        /// <summary>
        /// Null when the widget cannot request a size or has no current request; Measure then
        /// measures the view plainly.
        /// </summary>
        private CrossSizeRequest RequestedSize => _widgetCanRequestSize
            ? (ViewModel as IResizableWidgetViewModel)?.RequestedSize
            : null;

        protected ICrossView<TPlatformWidgetView> View { get; }

        protected bool RequestsHorizontalDimension => HasRequestedSpecifiedDimension(RequestedSize?.Width);
        protected bool RequestsVerticalDimension => HasRequestedSpecifiedDimension(RequestedSize?.Height);

        private bool HasRequestedSpecifiedDimension(CrossDimensionRequest? dimensionRequest)
        {
            // A request is counted only if it is present and its mode is not Unspecified; both
            // Exact and any other specified mode count.
            return dimensionRequest.HasValue && dimensionRequest.Value.Mode != CrossDimensionRequestMode.Unspecified;
        }

        #endregion

        #region ICrossWidgetView Implementation

        public IWidgetViewModel ViewModel { get; }

        #endregion

        #region ICrossView Implementation

        public TPlatformWidgetView PlatformView => View.PlatformView;

        public string Name => View.Name;

        // We have fixed width in not resizable widget;
        // it is the view size, which in the resizable widget is replaced with ViewModel.RequestedSize.
        public bool AllowsHorizontalResizing => !_widgetCanRequestSize;

        /// <summary>
        /// True if widget implementation allows vertical resizing the widget to the height request.
        /// False if widget has own vertical resizing logic, e.g. filler, or do not want the height request for any reason.
        /// </summary>
        public bool AllowsVerticalResizing => View.AllowsVerticalResizing;
        
        // true if the view itself is a filler, but not if it just requests a specific vertical size
        public bool IsFiller => View.IsFiller && !RequestsVerticalDimension;
 
        /// <summary>
        /// Combines the form widget visibility flag with the platform native visibility flag of the view
        /// to get the effective visibility of the widget matching the former behaviour.
        /// </summary>
        public bool IsVisible => ViewModel.Visibility && View.IsVisible;

        // returns the size as computed from the last layout pass
        public CrossSize Size =>
            _automaticFillerSize ??
            _requestedSize ??
            View.Size;

        #endregion

        /// <summary>
        /// Whether the widget is resizable is taken from the view model type once, here.
        /// </summary>
        protected CrossWidgetViewBase(IWidgetViewModel viewModel, ICrossView<TPlatformWidgetView> view)
        {
            ViewModel = viewModel;
            View = view;
            _widgetCanRequestSize = viewModel is IResizableWidgetViewModel;
        }

        public TPlatformView GetPlatformView<TPlatformView>()
        {
            return View.GetPlatformView<TPlatformView>();
        }

        public bool PlatformViewIs<TView>()
        {
            return View.PlatformViewIs<TView>();
        }

        /// <summary>
        /// Clearing the size first means a measure that takes the plain path does not leave a stale
        /// requested size in Size.
        /// </summary>
        public CrossSize Measure(CrossSizeSpec sizeSpec)
        {
            // Trigger recomputation of the Size. This must be done here since Size might be
            // accessed between measure and layout passes and should not use an old size.
            _requestedSize = null;

            CrossSizeRequest requestedSize = RequestedSize;
            return requestedSize == null
                ? MeasureView(sizeSpec)
                : MeasureWithRequestedSize(sizeSpec, requestedSize);
        }

        private CrossSize MeasureWithRequestedSize(CrossSizeSpec sizeSpec, CrossSizeRequest requestedSize)
        {
            CrossDimensionSpec DimensionRequestToSizeSpec(CrossDimensionRequest dimensionRequest)
            {
                // Only Exact requests become an exact spec; any other mode measures that dimension
                // unconstrained.
                if (dimensionRequest.Mode != CrossDimensionRequestMode.Exact)
                {
                    return CrossDimensionSpec.CreateUnspecified();
                }

                // We could have used measuredSize as exact size in the `Exact` case. However, pysically 
                // the measured size is obtained by applying the specification on the requested size, thus
                // can possibly overflow the constraint, e.g. the requested size is 500, and the specification
                // constraint is 100 on Android `Exact(500)` yields 100 for this reason.
                return CrossDimensionSpec.CreateExact(dimensionRequest.Value);
            }

            // Dimensions without a request keep the parent's spec unchanged.
            CrossDimensionSpec effectiveWidthSpec = sizeSpec.WidthSpec;
            CrossDimensionSpec effectiveHeightSpec = sizeSpec.HeightSpec;

            if (RequestsHorizontalDimension)
            {
                effectiveWidthSpec = DimensionRequestToSizeSpec(requestedSize.Width);
            }

            if (RequestsVerticalDimension)
            {
                effectiveHeightSpec = DimensionRequestToSizeSpec(requestedSize.Height);
            }

            sizeSpec = new CrossSizeSpec(effectiveWidthSpec, effectiveHeightSpec);
            
            // MeasureView may still take the filler path; its size would then take priority in
            // Size over the one stored below.
            CrossSize measuredSize = MeasureView(sizeSpec);

            double width = measuredSize.Width;
            double height = measuredSize.Height;

            // to communicate the desired size we keep the effective specs unmodified if unspecified
            if (!effectiveWidthSpec.Unspecified)
            {
                // Exact dimensions report the requested value even if the platform measured less,
                // for example 500 against a constraint of 100.
                width = effectiveWidthSpec.Dimension;
            }

            if (!effectiveHeightSpec.Unspecified)
            {
                height = effectiveHeightSpec.Dimension;
            }

            _requestedSize = new CrossSize(width, height);
            return _requestedSize.Value;
        }

        public void Layout(CrossRect rect)
        {
            // sizing has already been done in the measure phase
            LayoutView(rect);
        }

        /// <summary>
        /// Trivial widgets get a simple measurement pass which does not modify the current view size.
        /// Widget can useless this behavior if it has custom own measure/layout pass.
        /// Example: platform widget has HTMLView, in this case size size must be adjusted after the HTML page is loaded. 
        /// </summary>
        protected virtual CrossSize MeasureView(CrossSizeSpec sizeSpec)
        {
            // A filler with a known height measures normally and clears the heuristic size.
            if (IsFiller)
            {
                if (sizeSpec.HeightSpec.Unspecified)
                {
                    // See AUTOMATIC_FILLER_HEIGHT comments.
                    CrossSizeSpec heuristicSpec = new CrossSizeSpec(sizeSpec.WidthSpec,
                        CrossDimensionSpec.CreateExact(AUTOMATIC_FILLER_HEIGHT));
                    CrossSize size = View.Measure(heuristicSpec);
                    // Note: In form layout and Android (maybe others too) this is also passed
                    // to the NestedScrollView widget, where it caused breakage for all other
                    // platforms. As NestedScrollView is Android specific this might cause
                    // breakages there as well, but was not observed during testing.
                    _automaticFillerSize = new CrossSize(size.Width, AUTOMATIC_FILLER_HEIGHT);
                    return _automaticFillerSize.Value;
                }
            }

            _automaticFillerSize = null;
            return View.Measure(sizeSpec);
        }

        protected virtual void LayoutView(CrossRect rect)
        {
            // This part is only here to allow widgets override it and do something which must happen
            // in layout phase only, such as scrolling to a rect. Platform implementations
            // should override CrossView.Layout with their logic instead of overriding this.
            View.Layout(rect);
        }
    }
}
