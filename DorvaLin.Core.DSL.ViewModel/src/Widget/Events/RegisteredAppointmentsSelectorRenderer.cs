/*
 * Draws a vertical list of nodes, each with an icon beside a title that wraps onto up to three
 * lines, and reports a tap on a node through a command. Group items get a radio button and are
 * indented, while other nodes get a check box. Measure lays out icon and text rectangles for the
 * given width and stores them in two dictionaries. Draw and OnTapped read only those dictionaries,
 * so they reflect the last Measure pass. Setting Nodes drops the cached width and invalidates the
 * size, which makes the next Measure rebuild the layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Rendering.Binding;
using DorvaLin.Core.Framework.Rendering.Canvas;
using DorvaLin.Core.Framework.Rendering.Renderer;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Events
{
    public class RegisteredAppointmentsSelectorRenderer : ViewRendererBase, ITapInteractiveRenderer, IBindableRenderer
    {
        private const int VERTICAL_SPACE_ITEM = 8;
        private const int VERTICAL_SPACE_GROUP_ITEM = 6;
        private const int HORIZONTAL_OFFSET_ITEM = 0;
        private const int HORIZONTAL_OFFSET_GROUP_ITEM = 36;
        private const int ICON_SIZE = 32;
        /// <summary>
        /// A negative offset places each icon rectangle 4 units left of and above its row origin.
        /// </summary>
        private const int ICON_OFFSET = -4;
        private const int TITLE_MIN_WIDTH = 16;
        private const int TITLE_MAX_LINES = 3;

        private readonly CrossFont _font = CrossFont.Create(CrossFontSize.Normal, CrossFontStyle.Light);

        private readonly ICrossImage _radioButtonUnchecked = CrossImage.FromResource("control_radio_unchecked");
        private readonly ICrossImage _radioButtonUncheckedDisabled = CrossImage.FromResource("control_radio_unchecked_disabled");
        private readonly ICrossImage _radioButtonChecked = CrossImage.FromResource("control_radio_checked");
        private readonly ICrossImage _radioButtonCheckedDisabled = CrossImage.FromResource("control_radio_checked_disabled");

        private readonly ICrossImage _checkBoxUnchecked = CrossImage.FromResource("control_checkbox_unchecked");
        private readonly ICrossImage _checkBoxUncheckedDisabled = CrossImage.FromResource("control_checkbox_unchecked_disabled");
        private readonly ICrossImage _checkBoxChecked = CrossImage.FromResource("control_checkbox_checked");
        private readonly ICrossImage _checkBoxCheckedDisabled = CrossImage.FromResource("control_checkbox_checked_disabled");

        /// <summary>
        /// Both maps are keyed by node and filled only by MeasureNodeRects; a node listed twice
        /// keeps the rectangles of its last position.
        /// </summary>
        private readonly Dictionary<IRegisteredAppointmentsSelectorNodeViewModel, CrossRect> _nodeIconRects =
            new Dictionary<IRegisteredAppointmentsSelectorNodeViewModel, CrossRect>();
        private readonly Dictionary<IRegisteredAppointmentsSelectorNodeViewModel, CrossRect> _nodeTextRects =
            new Dictionary<IRegisteredAppointmentsSelectorNodeViewModel, CrossRect>();

        /// <summary>
        /// Holds the width of the last completed layout; null means the layout must be rebuilt.
        /// </summary>
        private double? _cachedNodeRectWidth;

        private List<IRegisteredAppointmentsSelectorNodeViewModel> _nodes;

        public override Color BackgroundColor => Color.Transparent;

        public List<IRegisteredAppointmentsSelectorNodeViewModel> Nodes
        {
            get => _nodes;
            set
            {
                _nodes = value;
                NodesUpdated();
            }
        }

        public ICommand<IRegisteredAppointmentsSelectorNodeViewModel> ItemSelectedCommand { get; set; }

        public void CreateBindings(IRendererBindingFactory bindingFactory)
        {
            // Nodes and the selection command flow from the view model into this renderer.
            var bindings = bindingFactory.CreateBindingSet<RegisteredAppointmentsSelectorRenderer, RegisteredAppointmentsSelectorViewModel>();
            bindings.Bind(renderer => renderer.Nodes, vm => vm.Nodes);
            bindings.Bind(renderer => renderer.ItemSelectedCommand, vm => vm.ItemSelectedCommand);
            bindings.Apply();
        }

        public override CrossSize Measure(ICrossMeasuringCanvas measuringCanvas, CrossSizeSpec sizeSpec)
        {
            // With no width to wrap titles against, nothing is laid out and earlier rectangles
            // stay as they are.
            if (sizeSpec.WidthSpec.Unspecified)
            {
                return CrossSize.Empty;
            }

            var maxWidth = sizeSpec.WidthSpec.Dimension;
            // Layout is reused unless the width moves by more than half a unit: with 300 cached,
            // 300.4 reuses it, while 301 measures again.
            if (!_cachedNodeRectWidth.HasValue || Math.Abs(_cachedNodeRectWidth.Value - maxWidth) > 0.5)
            {
                MeasureNodeRects(measuringCanvas, maxWidth);
            }

            if (!_nodeTextRects.Values.Any())
            {
                return CrossSize.Empty;
            }

            // The height is the lowest text bottom, and icon rectangles are not taken into
            // account.
            return new CrossSize(maxWidth, _nodeTextRects.Values.Max(rect => rect.Bottom));
        }

        private void MeasureNodeRects(ICrossMeasuringCanvas measuringCanvas, double availableWidth)
        {
            _nodeIconRects.Clear();
            _nodeTextRects.Clear();
            _cachedNodeRectWidth = null;

            var yLocation = 0d;

            // A null list is treated as empty, which leaves the maps cleared and makes Measure
            // return an empty size.
            foreach (var node in Nodes ?? Enumerable.Empty<IRegisteredAppointmentsSelectorNodeViewModel>())
            {
                // After the first row, which is always at least 32 tall, the gap before a node
                // depends on that node's type: 6 before a group item and 8 before any other node.
                if (yLocation > 0) yLocation += node is RegisteredAppointmentsSelectorGroupItemViewModel ? VERTICAL_SPACE_GROUP_ITEM : VERTICAL_SPACE_ITEM;

                var horizontalOffset = node is RegisteredAppointmentsSelectorGroupItemViewModel ? HORIZONTAL_OFFSET_GROUP_ITEM : HORIZONTAL_OFFSET_ITEM;
                _nodeIconRects[node] = new CrossRect(horizontalOffset + ICON_OFFSET, yLocation + ICON_OFFSET, ICON_SIZE, ICON_SIZE);
                horizontalOffset += ICON_SIZE;

                // With an available width of 300, a group item gets its text at x 68 and 232 wide,
                // and another node gets x 32 and 268 wide. When the remaining width is less than
                // 16, the text width is held at 16.
                var textMaxWidth = Math.Max(TITLE_MIN_WIDTH, availableWidth - horizontalOffset);
                var textSize = measuringCanvas.MeasureText(node.Title, _font, textMaxWidth, TITLE_MAX_LINES, out var _);
                _nodeTextRects[node] = new CrossRect(horizontalOffset, yLocation, textMaxWidth, textSize.Height);
                // Each row advances by the taller of icon and text, so a one-line title 20 high
                // still advances 32.
                yLocation += Math.Max(ICON_SIZE, textSize.Height);
            }

            // The width is recorded only after every node is placed, so an exception partway
            // through leaves it null and forces a full remeasure.
            _cachedNodeRectWidth = availableWidth;
        }

        public override void Draw(ICrossCanvas canvas)
        {
            foreach (var node in Nodes ?? Enumerable.Empty<IRegisteredAppointmentsSelectorNodeViewModel>())
            {
                // Nodes added since the last Measure have no rectangles and are skipped.
                if (_nodeIconRects.TryGetValue(node, out var iconRect))
                {
                    // A null node that is not a group item throws here.
                    var icon = node is RegisteredAppointmentsSelectorGroupItemViewModel groupItem
                        ? !groupItem.Checked ?
                            !groupItem.Enabled ? _radioButtonUncheckedDisabled : _radioButtonUnchecked
                            : !groupItem.Enabled ? _radioButtonCheckedDisabled : _radioButtonChecked
                        : node != null ? !node.Checked ?
                            !node.Enabled ? _checkBoxUncheckedDisabled : _checkBoxUnchecked
                            : !node.Enabled ? _checkBoxCheckedDisabled : _checkBoxChecked
                        : throw new InvalidOperationException();
                    canvas.DrawImage(icon, iconRect, CrossImageScaling.AspectFit);
                }

                if (_nodeTextRects.TryGetValue(node, out var textRect))
                {
                    var textColor = node.Enabled ? Colors.FieldWidgetValueText : Colors.FieldWidgetDisabledText;
                    canvas.DrawText(node.Title, textRect, _font, textColor, CrossTextHorizontalAlignment.Left,
                        CrossTextVerticalAlignment.Top, CrossTextOptions.None);
                }
            }
        }

        private void NodesUpdated()
        {
            // The width is cleared so the next Measure rebuilds the layout, even at an unchanged
            // width.
            _cachedNodeRectWidth = null;
            InvalidateSize();
        }

        public void OnTapped(CrossPoint location)
        {
            // Text rectangles are searched before icon rectangles, and the first one containing
            // the point wins. A miss yields a default pair whose key is null, so no command runs.
            var itemViewModel = _nodeTextRects
                .Concat(_nodeIconRects)
                .FirstOrDefault(nodeAndRect => nodeAndRect.Value.Contains(location))
                .Key;
            if (itemViewModel != null)
            {
                ItemSelectedCommand?.Execute(itemViewModel);
            }
        }
    }
}
