/*
 * Draws an optional message block: a colored background with an icon on the left and the message
 * text beside it. The message type decides the color and icon, while Message and Visible decide
 * whether anything shows. Measure works out the icon, text and container rectangles that Draw then
 * uses, so Measure must run first. When hidden or empty the block takes zero height.
 */
using System;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Rendering.Canvas;

namespace DorvaLin.CrossApp.Core.Modules.Widgets.Settings.Offline
{
    public class SyncDetailsHintMessageRenderer : ISyncDetailsRenderableView
    {
        private const double FONT_SIZE = 14;
        private const int PADDING_TOP = 8;
        private const int PADDING_LEFT = 8;
        private const int PADDING_BOTTOM = 8;
        private const int PADDING_RIGHT = 8;
        private const int PADDING_ICON_TEXT = 8;
        private const int ICON_SIZE = 24;

        private CrossRect _containerRect;
        private CrossRect _iconRect;
        private CrossRect _messageRect;
        private Color _backgroundColor;
        private ICrossImage _icon;
        private SyncDetailsHintMessageType _hintMessageType;

        public string Message { get; set; }

        public bool Visible { get; set; }

        /// <summary>
        /// Setting the type also picks the background color and icon; an unrecognized value is
        /// stored but leaves the previous color and icon unchanged.
        /// </summary>
        public SyncDetailsHintMessageType HintMessageType
        {
            get => _hintMessageType;
            set
            {
                _hintMessageType = value;

                switch (_hintMessageType)
                {
                    case SyncDetailsHintMessageType.Info:
                        _backgroundColor = Colors.MessageBlockInfoBackgroundColor;
                        _icon = CrossImage.FromResource("notification_icon_hint");
                        break;
                    case SyncDetailsHintMessageType.Warning:
                        _backgroundColor = Colors.MessageBlockWarnBackgroundColor;
                        _icon = CrossImage.FromResource("status_warning");
                        break;
                    case SyncDetailsHintMessageType.Error:
                        _backgroundColor = Colors.MessageBlockErrorBackgroundColor;
                        _icon = CrossImage.FromResource("notification_icon_error");
                        break;
                    default:
                        return;
                }
            }
        }

        public CrossSize Measure(ICrossMeasuringCanvas measuringCanvas, CrossPoint position, double contentWidth)
        {
            // Starts at zero height, which is what the hidden or blank-message case returns.
            _containerRect = new CrossRect(position, new CrossSize(contentWidth, 0));

            if (string.IsNullOrEmpty(Message) || !Visible)
                return _containerRect.Size;

            // The icon rect is computed first because the message rect is placed to its right.
            _iconRect = GetIconRect();
            _messageRect = GetMessageRect(measuringCanvas, contentWidth);

            // The container is exactly as tall as the message rect, whose height already includes
            // top and bottom padding.
            _containerRect = new CrossRect(position, new CrossSize(contentWidth, _messageRect.Height));

            return _containerRect.Size;
        }

        public void Draw(ICrossCanvas canvas)
        {
            // Skips drawing when the measured container size is empty.
            if (_containerRect.Size.IsEmpty)
                return;

            canvas.DrawRectangle(_containerRect, CrossPen.Clear, CrossBrush.CreateSolid(_backgroundColor), 0);
            canvas.DrawImage(_icon, _iconRect);
            // No wrapping (CrossTextOptions.None) is used even though the height was measured for wrapped text at maxWidth.
            canvas.DrawText(Message, _messageRect, CrossFont.Create(FONT_SIZE), Colors.FieldGroupCaptionTextColor, CrossTextHorizontalAlignment.Left, CrossTextVerticalAlignment.Top, CrossTextOptions.None);
        }

        /// <summary>
        /// Places the 24-pixel icon square 8 pixels in from the container's left and top.
        /// </summary>
        private CrossRect GetIconRect()
        {
            var x = _containerRect.Left + PADDING_LEFT;
            var y = _containerRect.Top + PADDING_TOP;

            return new CrossRect(new CrossPoint(x, y), new CrossSize(ICON_SIZE, ICON_SIZE));
        }

        private CrossRect GetMessageRect(ICrossMeasuringCanvas measuringCanvas, double contentWidth)
        {
            var x = _iconRect.Right + PADDING_ICON_TEXT;
            var y = _containerRect.Top + PADDING_TOP;
            // For a 300-wide container the text width is 300 - 24 - 8 - 8 - 8 = 252, the same
            // value maxWidth gets from contentWidth.
            var width = _containerRect.Width - _iconRect.Width - PADDING_LEFT - PADDING_ICON_TEXT - PADDING_RIGHT;

            var maxWidth = contentWidth - ICON_SIZE - PADDING_LEFT - PADDING_RIGHT - PADDING_ICON_TEXT;
            var textSize = measuringCanvas.MeasureText(Message, CrossFont.Create(FONT_SIZE), maxWidth);
            // The icon sets a minimum height: text 18 high gives 24 + 16 = 40, while text 40 high
            // gives 40 + 16 = 56.
            var height = Math.Max(ICON_SIZE, textSize.Height) + PADDING_TOP + PADDING_BOTTOM;

            return new CrossRect(x, y, width, height);
        }
    }
}
