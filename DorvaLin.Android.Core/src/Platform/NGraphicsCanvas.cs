/*
 * Draws and measures text on an Android canvas for NGraphics-based drawing code, mapping the
 * framework's font, color, alignment and option types onto Android text APIs. The public DrawText
 * converts the NGraphics frame and color, builds a StaticLayout that wraps and ellipsizes to the
 * frame width, then draws it line by line inside a clipped, translated canvas state. Paints and
 * typefaces sit in static dictionaries shared by every instance, so a paint built for one key is
 * reused by later draws on any canvas. Typefaces are loaded from asset font files chosen by font
 * style.
 */
using Android.Content;
using Android.Text;
using Java.Lang;
using NGraphics;
using System;
using Android.Graphics;
using System.Collections.Generic;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Drawing.Interface;
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Android.Core.Util;
using Canvas = NGraphics.Canvas;
using Rect = NGraphics.Rect;
using Color = DorvaLin.Core.Base.Resource.Color;
using Math = System.Math;
using Size = NGraphics.Size;
using StaticLayout = Android.Text.StaticLayout;
using Point = Android.Graphics.Point;

namespace DorvaLin.Android.Core.Platform
{
    public class NGraphicsCanvas : NGraphicsPlatform.CanvasCanvas, INGraphicsCanvas, INGraphicsMeasuringCanvas
    {
        /// <summary>
        /// Holds both base paints (font and options only) and finished paints (also alignment and
        /// color), all keyed by the packed ulong keys from ComposeTextPaintCacheKey.
        /// </summary>
        private static readonly Dictionary<ulong, TextPaint> TextPaintCache = new Dictionary<ulong, TextPaint>();
        /// <summary>
        /// Keyed by style alone, because the font family is fixed by the asset path in GetTypeface;
        /// size is applied on the paint instead.
        /// </summary>
        private static readonly Dictionary<CrossFontStyle, Typeface> TypefaceCache = new Dictionary<CrossFontStyle, Typeface>();
        /// <summary>
        /// The same canvas handed to the base class, kept so text can be clipped, translated and
        /// drawn on it directly.
        /// </summary>
        private readonly global::Android.Graphics.Canvas _nativeCanvas;
        private readonly Context _context;

        public NGraphicsCanvas(global::Android.Graphics.Canvas graphics, Context context) : base(graphics)
        {
            _nativeCanvas = graphics;
            _context = context;
        }

        /// <summary>
        /// Truncates the frame to whole pixels. For example, X 10.7 and Width 20.6 give left 10 and
        /// right (int)31.3 = 31.
        /// </summary>
        public void DrawText(string text, Rect frame, CrossFont font, NGraphics.Color nGraphicsColor,
        CrossTextHorizontalAlignment horizontalAlignment = CrossTextHorizontalAlignment.Left,
            CrossTextVerticalAlignment verticalAlignment = CrossTextVerticalAlignment.Top,
            CrossTextOptions textOptions = CrossTextOptions.WordWrap | CrossTextOptions.Ellipsize)
        {
            var color = new Color(nGraphicsColor.R, nGraphicsColor.G, nGraphicsColor.B, nGraphicsColor.A);
            var textFrame = new global::Android.Graphics.Rect((int)frame.X, (int)frame.Y, (int)(frame.X + frame.Width),(int)(frame.Y + frame.Height));
            DrawText(text, textFrame, font, color, horizontalAlignment, verticalAlignment, textOptions);
        }

        /// <summary>
        /// Returns the font size itself with no measuring, so the result is only an estimate.
        /// </summary>
        public double GetApproximateLineHeight(CrossFont font)
        {
            return font.Size;
        }

        private void DrawText(string text, global::Android.Graphics.Rect frame, CrossFont font, Color color,
            CrossTextHorizontalAlignment horizontalAlignment = CrossTextHorizontalAlignment.Left,
            CrossTextVerticalAlignment verticalAlignment = CrossTextVerticalAlignment.Top, CrossTextOptions options = CrossTextOptions.None)
        {
            // Empty text or a font size of zero or less draws nothing and leaves the canvas
            // untouched.
            if (string.IsNullOrEmpty(text) || font.Size <= 0) return;
            var textRect = frame;
            var textPaint = GetTextPaint(font, color, horizontalAlignment, options);
            // Without WordWrap the layout width becomes int.MaxValue, so StaticLayout breaks lines
            // only at explicit newlines; with Ellipsize the frame width also becomes the ellipsize
            // width.
            var textLayout = CreateTextLayout(text, textPaint,
                options.HasFlag(CrossTextOptions.WordWrap) ? new int?(textRect.Width()) : null,
                options.HasFlag(CrossTextOptions.Ellipsize) ? new int?(textRect.Width()) : null);
            DrawTextLayout(textLayout, textPaint, textRect, horizontalAlignment, verticalAlignment, options);
        }

        private StaticLayout CreateTextLayout(string text, TextPaint textPaint, int? layoutWidth, int? ellipsizeWidth)
        {
            // Spacing multiplier 1, extra spacing 0 and no font padding keep line positions tied
            // to the paint's own metrics, which DrawTextLayout relies on when it compares line
            // bottoms with the frame height.
            var targetWidth = layoutWidth ?? int.MaxValue;

            if (ellipsizeWidth.HasValue)
            {
                return new StaticLayout(new Java.Lang.String(text), 0, text.Length, textPaint,
                    targetWidth, global::Android.Text.Layout.Alignment.AlignNormal, 1, 0, false,
                    TextUtils.TruncateAt.End, ellipsizeWidth.Value);
            }

            return new StaticLayout(text, textPaint, targetWidth, global::Android.Text.Layout.Alignment.AlignNormal, 1, 0,
                false);
        }

        private void DrawTextLayout(StaticLayout textLayout, TextPaint textPaint, global::Android.Graphics.Rect textRect,
            CrossTextHorizontalAlignment horizontalAlignment,
            CrossTextVerticalAlignment verticalAlignment, CrossTextOptions options)
        {
            // Save and the Restore in finally undo the clip and translation even when a line check
            // below returns early.
            _nativeCanvas.Save();

            try
            {
                _nativeCanvas.ClipRect(textRect);
                CalculateTextTranslation(horizontalAlignment, verticalAlignment, textRect, textLayout, out var translateX, out var translateY);
                _nativeCanvas.Translate(translateX, translateY);

                for (var lineIndex = 0; lineIndex < textLayout.LineCount; lineIndex++)
                {
                    // The top of the next line is this line's bottom in layout coordinates; with
                    // Ellipsize, a line whose bottom falls below the frame height ends drawing.
                    var lineBottom = textLayout.GetLineTop(lineIndex + 1);
                    if (options.HasFlag(CrossTextOptions.Ellipsize) && textRect.Height() < lineBottom)
                    {
                        return;
                    }

                    // Lines are drawn with Canvas.DrawText at their baseline, found by subtracting
                    // the line's descent from its bottom.
                    var baselineY = lineBottom - textLayout.GetLineDescent(lineIndex);
                    // Offsets are clamped to zero and start is pulled down to end, so the
                    // substring and DrawText ranges below are never reversed or negative.
                    var lineStart = Math.Max(textLayout.GetLineStart(lineIndex), 0);
                    var lineEnd = Math.Max(textLayout.GetLineVisibleEnd(lineIndex), 0);

                    if (lineStart > lineEnd) {
                        lineStart = lineEnd;
                    }

                    if (options.HasFlag(CrossTextOptions.Ellipsize))
                    {
                        // StaticLayout marked this line as ellipsized; the ellipsis start is
                        // relative to the line, so the text up to it plus a single ellipsis
                        // character is drawn.
                        if (textLayout.GetEllipsisCount(lineIndex) > 0)
                        {
                            var ellipsisStart = textLayout.GetEllipsisStart(lineIndex);
                            if (ellipsisStart < 0) {
                                ellipsisStart = 0;
                            }

                            lineEnd = lineStart + ellipsisStart;
                            var actualLineText = textLayout.TextFormatted.SubSequenceFormatted(lineStart, lineEnd);
                            var actualLineEllipsized = actualLineText + "\u2026";
                            _nativeCanvas.DrawText(actualLineEllipsized, 0, baselineY, textPaint);
                            continue;
                        }
                        else if (textLayout.GetLineWidth(lineIndex) > textRect.Width())
                        {
                            var actualLineText = textLayout.TextFormatted.SubSequenceFormatted(lineStart, lineEnd);
                            var ellipsizedLine = TextUtils.Ellipsize(actualLineText.ToString(), textPaint,
                                textRect.Width(), TextUtils.TruncateAt.End);
                            _nativeCanvas.DrawText(ellipsizedLine, 0, baselineY, textPaint);
                            continue;
                        }
                        else if (lineIndex < textLayout.LineCount - 1 &&
                                 textLayout.GetLineBottom(lineIndex + 1) > textRect.Height())
                        {
                            var actualLineText = textLayout.TextFormatted.SubSequenceFormatted(lineStart, lineEnd);
                            var actualLineEllipsized = actualLineText + "\u2026";
                            var ellipsizedLine = TextUtils.Ellipsize(actualLineEllipsized,
                                textPaint, textRect.Width(), TextUtils.TruncateAt.End);
                            _nativeCanvas.DrawText(ellipsizedLine, 0, baselineY, textPaint);
                            return;
                        }
                    }

                    // Draws the unmodified line range straight from the layout's text.
                    _nativeCanvas.DrawText(textLayout.TextFormatted, lineStart, lineEnd, 0, baselineY, textPaint);
                }
            }
            finally
            {
                _nativeCanvas.Restore();
            }
        }

        /// <summary>
        /// The horizontal offset is the frame edge matching the paint's TextAlign, since each line
        /// is drawn at x 0: a frame with Left 10 and Width 100 gives 10 for Left, 60 for Center and
        /// 110 for Right. Vertical offsets use the whole layout height: Top 20, Height 100 and
        /// layout height 40 give 50 for Middle and 80 for Bottom.
        /// </summary>
        private void CalculateTextTranslation(CrossTextHorizontalAlignment horizontalAlignment, CrossTextVerticalAlignment verticalAlignment, global::Android.Graphics.Rect textFrame, global::Android.Text.Layout textLayout,
            out int translateX, out int translateY)
        {
            switch (horizontalAlignment)
            {
                case CrossTextHorizontalAlignment.Center:
                    translateX = textFrame.Left + textFrame.Width() / 2;
                    break;
                case CrossTextHorizontalAlignment.Right:
                    translateX = textFrame.Left + textFrame.Width();
                    break;
                default:
                    translateX = textFrame.Left;
                    break;
            }

            switch (verticalAlignment)
            {
                case CrossTextVerticalAlignment.Middle:
                    translateY = textFrame.Top + (textFrame.Height() - textLayout.Height) / 2;
                    break;
                case CrossTextVerticalAlignment.Bottom:
                    translateY = textFrame.Top + textFrame.Height() - textLayout.Height;
                    break;
                default:
                    translateY = textFrame.Top;
                    break;
            }
        }

        /// <summary>
        /// Builds a finished paint by copying the cached base paint for the same font and options,
        /// then setting color, alignment and strikethrough on the copy so the base paint stays
        /// unchanged for other colors.
        /// </summary>
        private TextPaint GetTextPaint(CrossFont font, Color color,
            CrossTextHorizontalAlignment horizontalAlignment, CrossTextOptions options)
        {
            var cacheKey = ComposeTextPaintCacheKey(font, color, horizontalAlignment, options);
            TextPaint paint;

            if (!TextPaintCache.TryGetValue(cacheKey, out paint))
            {
                paint = new TextPaint(GetTextPaint(font, options))
                {
                    Color = color.ToAndroidColor()
                };

                // An alignment outside these three cases keeps the copied paint's alignment.
                switch (horizontalAlignment)
                {
                    case CrossTextHorizontalAlignment.Left:
                        paint.TextAlign = Paint.Align.Left;
                        break;
                    case CrossTextHorizontalAlignment.Center:
                        paint.TextAlign = Paint.Align.Center;
                        break;
                    case CrossTextHorizontalAlignment.Right:
                        paint.TextAlign = Paint.Align.Right;
                        break;
                }

                if (options.HasFlag(CrossTextOptions.Strikethrough))
                {
                    paint.StrikeThruText = true;
                }

                TextPaintCache[cacheKey] = paint;
            }

            return paint;
        }

        /// <summary>
        /// Creates an antialiased paint with the style's typeface and the point size converted to
        /// pixels through the context; if no typeface could be loaded, the paint keeps its default.
        /// </summary>
        private TextPaint GetTextPaint(CrossFont font, CrossTextOptions options)
        {
            var cacheKey = ComposeTextPaintCacheKey(font, options);
            TextPaint paint;

            if (!TextPaintCache.TryGetValue(cacheKey, out paint))
            {
                paint = new TextPaint(PaintFlags.AntiAlias);
                var typeface = GetTypeface(font);

                if (typeface != null)
                {
                    paint.SetTypeface(typeface);
                }

                paint.TextSize = (float)_context.ConvertPointsToPixels(font.Size);
                TextPaintCache[cacheKey] = paint;
            }

            return paint;
        }

        /// <summary>
        /// A failed asset load returns null without caching, so each later call for that style
        /// tries the load again.
        /// </summary>
        private Typeface GetTypeface(CrossFont font)
        {
            Typeface typeface;

            if (!TypefaceCache.TryGetValue(font.Style, out typeface))
            {
                string filenameStyle;
                // Any style not listed, including Light, maps to the Light file.
                switch (font.Style)
                {
                    case CrossFontStyle.LightItalic:
                        filenameStyle = "LightItalic";
                        break;
                    case CrossFontStyle.Regular:
                        filenameStyle = "Regular";
                        break;
                    case CrossFontStyle.RegularItalic:
                        filenameStyle = "Italic";
                        break;
                    case CrossFontStyle.Light:
                    default:
                        filenameStyle = "Light";
                        break;
                };

                try
                {
                    typeface = Typeface.CreateFromAsset(_context.Assets, $"fonts/Lato-{filenameStyle}.ttf");
                    TypefaceCache[font.Style] = typeface;
                }
                catch (System.Exception)
                {
                    // Do not throw exception, fallback to default typeface
                    return null;
                }
            }

            return typeface;
        }

        /// <summary>
        /// Packs the finished-paint key on top of the base key: alignment from bit 14, then red,
        /// green, blue and alpha in bytes starting at bits 16, 24, 32 and 40.
        /// </summary>
        private ulong ComposeTextPaintCacheKey(CrossFont font, Color color,
            CrossTextHorizontalAlignment horizontalAlignment, CrossTextOptions options)
        {
            return ComposeTextPaintCacheKey(font, options) |
                   (ulong)horizontalAlignment << 14 |
                   (ulong)color.Red << 16 |
                   (ulong)color.Green << 24 |
                   (ulong)color.Blue << 32 |
                   (ulong)color.Alpha << 40;
        }

        /// <summary>
        /// Packs the font size into the low bits, the style from bit 8 and the options flags from
        /// bit 10.
        /// </summary>
        private ulong ComposeTextPaintCacheKey(CrossFont font, CrossTextOptions options)
        {
            return (ulong)font.Size |
                   (ulong)font.Style << 8 |
                   (ulong)options << 10;
        }

        /// <summary>
        /// Width and height come from the base class's MeasureText; only a negative height is
        /// replaced, with the font size.
        /// </summary>
        public Size MeasureTextSize(string text, Font font)
        {
            TextMetrics textMetrics = MeasureText(text, font);
            double width = textMetrics.Size.Width;
            double height = textMetrics.Size.Height;

            if (height < 0)
            {
                // No extends available when string is empty
                height = font.Size;
            }

            return new Size(width, height);
        }
    }
}
