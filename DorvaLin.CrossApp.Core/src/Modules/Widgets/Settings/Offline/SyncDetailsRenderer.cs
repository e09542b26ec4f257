/*
 * Lays out the sync details popup as a vertical stack of a warning message, the capacity bar and
 * the per-set details, and draws them in that order. Bound properties are copied into the child
 * renderers as they are set. Measure fixes each child's position while summing heights, and Draw
 * relies on those stored positions.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Rendering.Binding;
using DorvaLin.Core.Framework.Rendering.Canvas;
using DorvaLin.Core.Framework.Rendering.Renderer;

namespace DorvaLin.CrossApp.Core.Modules.Widgets.Settings.Offline
{
    public class SyncDetailsRenderer : ViewRendererBase, IBindableRenderer
    {
        private const int DESIRED_POPUP_WIDTH = 300;
        private const int SPACING_MESSAGE_BAR = 32;
        private const int SPACING_BAR_DETAILS = 16;

        /// <summary>
        /// Each child renderer is created once in the constructor and owned here, so the property
        /// setters can forward to them.
        /// </summary>
        private readonly SyncDetailsHintMessageRenderer _hintMessageRenderer;
        private readonly SyncDetailsBarRenderer _syncDetailsBarRenderer;
        private readonly SyncDetailsSegmentItemRenderer _detailsSegmentItemRenderer;

        private bool _messageVisible;
        private string _hintMessage;
        private int _totalCapacity;
        private IReadOnlyList<SyncSetInfo> _sets;

        public override Color BackgroundColor => Color.Transparent;

        public bool MessageVisible
        {
            get => _messageVisible;
            set
            {
                _messageVisible = value;
                _hintMessageRenderer.Visible = _messageVisible;
            }
        }

        public string HintMessage
        {
            get => _hintMessage;
            set
            {
                _hintMessage = value;
                _hintMessageRenderer.Message = _hintMessage;
            }
        }

        public int TotalCapacity
        {
            get => _totalCapacity;
            set
            {
                _totalCapacity = value;
                _syncDetailsBarRenderer.TotalCapacity = _totalCapacity;
            }
        }

        public IReadOnlyList<SyncSetInfo> Sets
        {
            get => _sets;
            set
            {
                _sets = value;
                _syncDetailsBarRenderer.Sets = _sets;
                // The same list goes to both the bar and the details renderer so their segments
                // match.
                _detailsSegmentItemRenderer.Sets = _sets;
            }
        }

        public SyncDetailsRenderer()
        {
            // The hint block is always a warning; only its text and visibility come from the view
            // model.
            _hintMessageRenderer = new SyncDetailsHintMessageRenderer
            {
                HintMessageType = SyncDetailsHintMessageType.Warning
            };
            _syncDetailsBarRenderer = new SyncDetailsBarRenderer();
            _detailsSegmentItemRenderer = new SyncDetailsSegmentItemRenderer();
        }

        public void CreateBindings(IRendererBindingFactory bindingFactory)
        {
            var bindingSet = bindingFactory.CreateBindingSet<SyncDetailsRenderer, SyncDetailsViewModel>();

            bindingSet.Bind(renderer => renderer.MessageVisible, vm => vm.MessageVisible);
            bindingSet.Bind(renderer => renderer.HintMessage, vm => vm.HintMessage);
            bindingSet.Bind(renderer => renderer.TotalCapacity, vm => vm.TotalCapacity);
            bindingSet.Bind(renderer => renderer.Sets, vm => vm.Sets);
            bindingSet.Apply();
        }

        public override CrossSize Measure(ICrossMeasuringCanvas measuringCanvas, CrossSizeSpec sizeSpec)
        {
            // With no width spec, 300 is used. An at-most spec replaces 300 only when smaller: at
            // most 500 gives 300, at most 250 gives 250. Any other spec, such as exactly 500, is
            // taken as given.
            double contentWidth = DESIRED_POPUP_WIDTH;

            if (!sizeSpec.WidthSpec.Unspecified)
            {
                if (sizeSpec.WidthSpec.Dimension < DESIRED_POPUP_WIDTH || !sizeSpec.WidthSpec.IsAtMost)
                    contentWidth = sizeSpec.WidthSpec.Dimension;
            }

            var currentTop = 0.0;

            var hintMessageSize = _hintMessageRenderer.Measure(measuringCanvas, new CrossPoint(), contentWidth);

            // The 32-pixel gap follows the message only when it has size, so a hidden message
            // leaves the bar at the top.
            if (!hintMessageSize.IsEmpty)
            {
                currentTop += hintMessageSize.Height;
                currentTop += SPACING_MESSAGE_BAR;
            }

            // Every child is placed at x = 0 with the running top, so with a 40-high message the
            // bar starts at 72 and the details at 72 + 24 + 16 = 112.
            var barSize = _syncDetailsBarRenderer.Measure(measuringCanvas, new CrossPoint(0, currentTop), contentWidth);

            currentTop += barSize.Height;
            currentTop += SPACING_BAR_DETAILS;

            var detailsHeight = _detailsSegmentItemRenderer.Measure(measuringCanvas, new CrossPoint(0, currentTop), contentWidth);

            currentTop += detailsHeight.Height;

            // The reported height is the sum of the stacked parts and gaps; no bottom spacing is
            // added.
            return new CrossSize(contentWidth, currentTop);
        }

        /// <summary>
        /// Children draw at positions stored by the last Measure, so Draw must follow a Measure
        /// made with the current values.
        /// </summary>
        public override void Draw(ICrossCanvas canvas)
        {
            _hintMessageRenderer.Draw(canvas);
            _syncDetailsBarRenderer.Draw(canvas);
            _detailsSegmentItemRenderer.Draw(canvas);
        }
    }
}
