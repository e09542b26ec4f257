using DorvaLin.Core.Framework.Common.Binding;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Core.Framework.Widget
{
    /// <summary>
    /// Wraps a platform view and lets a resizable view model override its measured size, per
    /// dimension, with a requested width or height.
    /// </summary>
    public abstract class CrossWidgetBase<TPlatformWidgetView> : ICrossWidget<TPlatformWidgetView>
    {
        private readonly bool _isFillerView;
        private CrossSize? _requestedSize;
        private CrossSizeSpec RequestedSizeSpec => IsResizable ? ToSizeSpec((ViewModel as IResizableWidgetViewModel)?.RequestedSize) : null;
        protected ICrossView<TPlatformWidgetView> View { get; }
        protected bool RequestsHorizontalDimension => HasRequestedSpecifiedDimensionSpec(RequestedSizeSpec?.WidthSpec);
        protected bool RequestsVerticalDimension => HasRequestedSpecifiedDimensionSpec(RequestedSizeSpec?.HeightSpec);

        public IBaseViewModel ViewModel { get; }

        public TPlatformWidgetView PlatformView => View.PlatformView;

        public string Name => View.Name;

        /// <summary>
        /// A filler view stops filling once the view model requests a fixed height, so the
        /// requested height wins over stretching.
        /// </summary>
        public bool IsFiller => _isFillerView && !RequestsVerticalDimension;

        public bool IsResizable { get; }

        public bool IsVisible => ((ViewModel as IViewModelWithVisibility)?.Visibility ?? true) && View.IsVisible;

        /// <summary>
        /// After a measure with a requested size, callers see that size instead of what the view
        /// reported.
        /// </summary>
        public CrossSize Size => _requestedSize ?? View.Size;

        protected CrossWidgetBase(IBaseViewModel viewModel, ICrossView<TPlatformWidgetView> view)
        {
            ViewModel = viewModel;
            View = view;
            _isFillerView = view.PlatformView is IFillerView;
            IsResizable = viewModel is IResizableWidgetViewModel;
        }

        public TPlatformView GetPlatformView<TPlatformView>() => View.GetPlatformView<TPlatformView>();

        public bool PlatformViewIs<TView>() => View.PlatformViewIs<TView>();

        public bool AllowsHorizontalResizing => View.AllowsHorizontalResizing;

        public bool AllowsVerticalResizing => View.AllowsVerticalResizing;
        
        private bool HasRequestedSpecifiedDimensionSpec(CrossDimensionSpec dimensionSpec) => dimensionSpec != null && !dimensionSpec.Unspecified;

        // Only an exact request becomes a specified dimension; any other request leaves that dimension unspecified.
        private static CrossSizeSpec ToSizeSpec(CrossSizeRequest request) => request == null ? null : new CrossSizeSpec(ToDimensionSpec(request.Width), ToDimensionSpec(request.Height));

        private static CrossDimensionSpec ToDimensionSpec(CrossDimensionRequest request) => request.Mode == CrossDimensionRequestMode.Exact ? CrossDimensionSpec.CreateExact(request.Value) : CrossDimensionSpec.CreateUnspecified();

        public CrossSize Measure(CrossSizeSpec sizeSpec)
        {
            // Cleared on every pass so a size requested earlier does not survive once the view
            // model drops its request.
            _requestedSize = null;
            var requestedSizeSpec = RequestedSizeSpec;
            return requestedSizeSpec != null ? MeasureWithRequestedSize(sizeSpec, requestedSizeSpec) : MeasureView(sizeSpec);
        }

        /// <summary>
        /// Only the dimensions the view model specifies replace the parent's spec; the view is
        /// still measured so unspecified dimensions keep their natural value.
        /// </summary>
        private CrossSize MeasureWithRequestedSize(CrossSizeSpec sizeSpec, CrossSizeSpec requestedSizeSpec)
        {
            var widthSpec = sizeSpec.WidthSpec;
            var heightSpec = sizeSpec.HeightSpec;
            if (RequestsHorizontalDimension)
                widthSpec = requestedSizeSpec.WidthSpec;
            if (RequestsVerticalDimension)
                heightSpec = requestedSizeSpec.HeightSpec;
            sizeSpec = new CrossSizeSpec(widthSpec, heightSpec);
            var size = MeasureView(sizeSpec);
            var width = size.Width;
            var height = size.Height;
            // A specified dimension is forced even if the view measured differently, e.g. a
            // requested height of 120 overrides a measured height of 80.
            if (!widthSpec.Unspecified)
                width = widthSpec.Dimension;
            if (!heightSpec.Unspecified)
                height = heightSpec.Dimension;

            _requestedSize = new CrossSize(width, height);
            return _requestedSize.Value;
        }

        public void Layout(CrossRect rect)
        {
            LayoutView(rect);
        }

        protected virtual CrossSize MeasureView(CrossSizeSpec sizeSpec)
        {
            return View.Measure(sizeSpec);
        }

        protected virtual void LayoutView(CrossRect rect)
        {
            View.Layout(rect);
        }
    }
}
