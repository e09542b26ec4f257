/*
 * Implements the platform-neutral canvas drawing calls on top of an Android Canvas, converting
 * point-based geometry to pixels through the Context before every native call. The canvas is
 * attached later with SetNativeCanvas, and every drawing method except Translate does nothing
 * while it is null. Text is measured and drawn through StaticLayout objects built from TextPaint
 * instances that sit in a static cache shared by all instances. Images are loaded asynchronously
 * into a per-instance task map; the first draw of an image usually draws nothing and the
 * invalidate callback requests a redraw once loading finishes. Recycle and Dispose free the loaded
 * bitmaps.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Views;
using VelreRa.Logging;
using DorvaLin.Android.Core.Platform;
using DorvaLin.Android.Core.Util;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Rendering.Canvas;
using Color = DorvaLin.Core.Base.Resource.Color;

namespace DorvaLin.Android.Core.Rendering
{
	public class CrossCanvas : CrossCanvasBase, ICrossCanvas
	{
		private static ILogger _logger;
		/// <summary>
		/// Created on first use and then shared by every instance.
		/// </summary>
		private static ILogger Logger => _logger ?? (_logger = LogManager.Get<CrossCanvas>());

		/// <summary>
		/// Reports the attached canvas's pixel size converted back to points, or CrossSize.Empty
		/// while no canvas is attached.
		/// </summary>
		public CrossSize Size
		{
			get
			{
				if (_nativeCanvas != null)
				{
					return new Size(_nativeCanvas.Width, _nativeCanvas.Height).ToCrossSize(_context);
				}

				return CrossSize.Empty;
			}
		}

		private readonly Context _context;
		/// <summary>
		/// One load task per image; an entry stays until Recycle or Dispose removes it, so a
		/// pending, faulted or canceled load is not started again.
		/// </summary>
		private readonly IDictionary<ICrossImage, Task<CrossImageLoader.CrossBitmap>> _bitmapTasks =
			new ConcurrentDictionary<ICrossImage, Task<CrossImageLoader.CrossBitmap>>();
		/// <summary>
		/// Shared by every fully opaque bitmap draw; partially transparent draws copy it instead of
		/// changing it.
		/// </summary>
		private readonly Paint _imagePaint = new Paint { FilterBitmap = true };
		/// <summary>
		/// Called on the main thread when a pending bitmap load completes so the owner can redraw;
		/// Dispose sets it to null.
		/// </summary>
		private Action _invalidateAction;
		private Canvas _nativeCanvas;
		private bool CanDraw => _nativeCanvas != null;

		/// <summary>
		/// Static, so paints created for one instance are reused by all, keyed by the bit-packed
		/// values from ComposeTextPaintCacheKey.
		/// </summary>
		private static readonly Dictionary<ulong, TextPaint> TextPaintCache = new Dictionary<ulong, TextPaint>();

		public CrossCanvas(Context context, Action invalidateAction)
		{
			_context = context;
			_invalidateAction = invalidateAction;
		}

		/// <summary>
		/// Must be called before drawing; passing null turns the drawing methods back into no-ops.
		/// </summary>
		public void SetNativeCanvas(Canvas nativeCanvas)
		{
			_nativeCanvas = nativeCanvas;
		}

		#region Drawing

		public void DrawLine(CrossPoint from, CrossPoint to, CrossPen pen)
		{
			if (!CanDraw)
			{
				return;
			}

			// A new paint per call, so the pen width is converted to pixels here unless the pen is
			// a hairline.
			Paint paint = GetPenPaint(pen);

            _nativeCanvas.DrawLine(
				_context.ConvertPointsToPixels(from.X),
				_context.ConvertPointsToPixels(from.Y),
				_context.ConvertPointsToPixels(to.X),
				_context.ConvertPointsToPixels(to.Y),
				paint);
		}

		public void DrawHairline(CrossPoint from, CrossPoint to, Color color)
		{
			if (!CanDraw)
			{
				return;
			}

			// One pixel wide, as a hairline pen in GetPenPaint, but without anti-aliasing.
			var paint = new Paint
			{
				Color = color.ToAndroidColor(),
				StrokeWidth = 1f
			};

			_nativeCanvas.DrawLine(
				_context.ConvertPointsToPixels(from.X),
				_context.ConvertPointsToPixels(from.Y),
				_context.ConvertPointsToPixels(to.X),
				_context.ConvertPointsToPixels(to.Y),
				paint);
		}

		public void DrawRectangle(CrossRect frame, CrossPen pen, CrossBrush brush, double cornerRadius = 0f)
		{
			// An empty frame is skipped before any conversion or paint is created.
			if (!CanDraw || frame.Size.IsEmpty)
			{
				return;
			}

			var rect = frame.ToNativeRect(_context);

			// Draw fill here
			if (!brush.Equals(CrossBrush.Clear))
			{
				var paint = new Paint();
				paint.SetStyle(Paint.Style.Fill);
				paint.Color = brush.Color.ToAndroidColor();

				if (cornerRadius > 0f)
				{
					// The same converted radius is used for both axes, so corners are circular.
					var nativeRadius = _context.ConvertPointsToPixels(cornerRadius);
                    _nativeCanvas.DrawRoundRect(new RectF(rect), nativeRadius, nativeRadius, paint);
				}
				else
				{
					_nativeCanvas.DrawRect(rect, paint);
				}
			}

			// Draw outline here
			if (!pen.Equals(CrossPen.Clear))
			{
				var paint = GetPenPaint(pen);
				// GetPenPaint leaves the default style, which is fill, so the stroke style must be
				// set for an outline.
				paint.SetStyle(Paint.Style.Stroke);

				if (cornerRadius > 0f)
				{
					var nativeRadius = _context.ConvertPointsToPixels(cornerRadius);
                    _nativeCanvas.DrawRoundRect(new RectF(rect), nativeRadius, nativeRadius, paint);
				}
				else
				{
                    _nativeCanvas.DrawRect(rect, paint);
				}
			}
		}

		/// <summary>
		/// Like the other drawing methods this draws nothing without a native canvas.
		/// </summary>
		public void DrawPath(CrossPath path, CrossPen pen, CrossBrush brush)
		{
			if (!CanDraw)
			{
				return;
			}

            // Segments are turned into one native path in order, and the same path is then filled
            // and stroked.
            var drawingPath = new Path();

            var pathStart = path.Start.ToNativePoint(_context);
            drawingPath.MoveTo(pathStart.X, pathStart.Y);

            foreach (var segment in path.Segments)
			{
				switch (segment)
				{
					case CrossPath.CrossPathArcSegment arcSegment:
					{
						// The arc's bounding box is a square of side twice the radius centred on
						// the arc centre.
						var boundingRect = arcSegment.Center.RectFromCenter(new CrossSize(arcSegment.Radius * 2f, arcSegment.Radius * 2f));

						var start = RadianToDegree(arcSegment.StartAngle);
						var sweep = RadianToDegree(arcSegment.SweepAngle);

						// A sweep of 360 degrees or more in either direction counts as a full
						// circle.
						var closeCircle = Math.Abs(sweep) >= 360f;
						if (closeCircle)
						{
							// Inset the end just a little if it has the full range (Android will think the Arc does no exist as they connect)
							var pointsPerDegree = 2.0 * Math.PI * _context.ConvertPointsToPixels(arcSegment.Radius);
							// The first value is the circumference in pixels, so this is the
							// number of degrees one pixel spans; if the radius converts to 20
							// pixels the circumference is about 125.7, the offset about 2.86
							// degrees and a full sweep becomes about 357.14 degrees, keeping the
							// sweep's sign.
							var degreesOuset = 360 / pointsPerDegree;
							sweep = Math.Sign(sweep) * (float)(360d - degreesOuset);
						}

                        // With forceMoveTo false, ArcTo joins the current point to the arc start
                        // with a straight line instead of starting a new contour.
                        drawingPath.ArcTo(new RectF(boundingRect.ToNativeRect(_context)), start, sweep, false);

						if (closeCircle)
						{
							// Draw in a line to avoid issues in auto connecting parts of the arc
							var close = GetPointOnCircle(arcSegment.Center, arcSegment.Radius, arcSegment.StartAngle + Math.PI * 2).ToNativePoint(_context);
                            drawingPath.LineTo(close.X, close.Y);
                        }
						break;
					}
					case CrossPath.CrossPathLineSegment lineSegment:
					{
						var line = lineSegment.End.ToNativePoint(_context);
                        drawingPath.LineTo(line.X, line.Y);
                        break;
					}
				}
			}

			// Close adds a segment back to the start point given to MoveTo.
			if (path.Closed)
			{
                drawingPath.Close();
            }

			if (!brush.Equals(CrossBrush.Clear))
			{
				var paint = new Paint();
				paint.SetStyle(Paint.Style.Fill);
				paint.Color = brush.Color.ToAndroidColor();

                _nativeCanvas.DrawPath(drawingPath, paint);
			}

			if (!pen.Equals(CrossPen.Clear))
			{
				var paint = GetPenPaint(pen);
				paint.SetStyle(Paint.Style.Stroke);

                _nativeCanvas.DrawPath(drawingPath, paint);
			}
		}

		private Paint GetPenPaint(CrossPen pen)
        {
            // Anti-aliased and one pixel wide for hairline pens; otherwise the pen width in points
            // is converted to pixels.
            return new Paint
			{
				AntiAlias = true,
				Color = pen.Color.ToAndroidColor(),
				StrokeWidth = pen.Hairline ? 1f : _context.ConvertPointsToPixels(pen.Width)
			};
		}

		private float RadianToDegree(double radian)
        {
            // Example: π/2 radians gives 90 degrees.
            return (float)(radian * 180 / Math.PI);
        }

		#endregion

		#region Text

		public CrossSize MeasureText(string text, CrossFont font)
		{
			// Empty text or a non-positive font size measures as CrossSize.Empty without building
			// a layout.
			if (string.IsNullOrEmpty(text) || font.Size <= 0f)
			{
				return CrossSize.Empty;
			}

			// int.MaxValue as the width means the layout does not wrap, so each line break in the
			// text gives one line.
			var textLayout = CreateTextLayout(text, font, int.MaxValue, CrossTextOptions.None);
			return MeasureTextLayout(textLayout);
		}

		public CrossSize MeasureText(string text, CrossFont font, double maxWidth)
		{
			if (string.IsNullOrEmpty(text) || font.Size <= 0f || maxWidth <= 0f)
			{
				return CrossSize.Empty;
			}

			// Measured with word wrapping at the maximum width converted to pixels.
			var textLayout = CreateTextLayout(text, font, _context.ConvertPointsToPixels(maxWidth), CrossTextOptions.WordWrap);
			return MeasureTextLayout(textLayout);
		}

		public CrossSize MeasureText(string text, CrossFont font, double maxWidth, int maxNumLines, out bool textIsTruncated)
		{
			textIsTruncated = false;

			if (string.IsNullOrEmpty(text) || font.Size <= 0f || maxWidth <= 0f || maxNumLines <= 0)
			{
				return CrossSize.Empty;
			}

			var textLayout = CreateTextLayout(text, font, _context.ConvertPointsToPixels(maxWidth), CrossTextOptions.WordWrap);
			// The layout is built without a line limit, so truncation is detected by comparing its
			// full line count with the maximum.
			textIsTruncated = textLayout.LineCount > maxNumLines;

			// When truncated, only the first maxNumLines lines count towards the height.
			return textIsTruncated ? MeasureTextLayout(textLayout, maxNumLines) : MeasureTextLayout(textLayout);
		}

		public void DrawText(string text, CrossRect frame, CrossFont font, Color color, CrossTextHorizontalAlignment horizontalAlignment = CrossTextHorizontalAlignment.Left, CrossTextVerticalAlignment verticalAlignment = CrossTextVerticalAlignment.Top, CrossTextOptions options = CrossTextOptions.None)
		{
			if (!CanDraw || string.IsNullOrEmpty(text) || frame.Size.IsEmpty || font.Size <= 0f)
			{
				return;
			}

			var nativeFrame = frame.ToNativeRect(_context);

			// Horizontal alignment is applied through the paint's TextAlign, because each line is
			// later drawn separately at x 0.
			var paint = GetTextPaint(font, color, horizontalAlignment, options);
			var textLayout = CreateTextLayout(
				text,
				paint,
				options.HasFlag(CrossTextOptions.WordWrap) ? nativeFrame.Width() : default(int?),
				options.HasFlag(CrossTextOptions.Ellipsize) ? nativeFrame.Width() : default(int?));


			DrawTextLayout(textLayout, paint, nativeFrame, horizontalAlignment, verticalAlignment, options);
		}

		private StaticLayout CreateTextLayout(string text, CrossFont font, int maxWidth, CrossTextOptions options)
		{
			var textPaint = GetTextPaint(font, options);
			return CreateTextLayout(text, textPaint, maxWidth);
		}

		private StaticLayout CreateTextLayout(string text, TextPaint textPaint, int? layoutWidth, int? ellipsizeWidth = default)
		{
			// A null width or int.MaxValue stays int.MaxValue, which also avoids overflow from
			// adding one; any smaller width gets one extra pixel, so 200 becomes 201.
			var nativeLayoutWidth = layoutWidth < int.MaxValue ? layoutWidth.Value + 1 : int.MaxValue;
			if (ellipsizeWidth.HasValue)
			{
				// The ellipsizing constructor takes a character range and truncates lines at the
				// end that are wider than ellipsizeWidth.
				return new StaticLayout(
					new Java.Lang.String(text),
					0,
					text.Length,
					textPaint,
					nativeLayoutWidth,
					Layout.Alignment.AlignNormal,
					1.0f,
					0.0f,
					false,
					TextUtils.TruncateAt.End,
					ellipsizeWidth.Value);
			}

			return new StaticLayout(
				text,
				textPaint,
				nativeLayoutWidth,
				Layout.Alignment.AlignNormal,
				1.0f,
				0.0f,
				false);
		}

		/// <summary>
		/// The width is the widest line rounded up to whole pixels, and the height is the full
		/// layout height or, with a line limit, the top of the first line past the limit.
		/// </summary>
		private CrossSize MeasureTextLayout(StaticLayout textLayout, int? maxNumLines = default)
		{
			var numLines = textLayout.LineCount;
			var width = 0;

			for (int i = 0; i < numLines; i++)
			{
				width = Math.Max(width, (int)Math.Ceiling(textLayout.GetLineWidth(i)));
			}

			var height = maxNumLines.HasValue
				? textLayout.GetLineTop(maxNumLines.Value)
				: textLayout.Height;

			// Pixel values are converted to points and rounded up again, so the size never falls
			// short of the drawn text.
			return new CrossSize(
				Math.Ceiling(_context.ConvertPixelsToPoints(width)),
				Math.Ceiling(_context.ConvertPixelsToPoints(height)));
		}

		private void DrawTextLayout(StaticLayout textLayout, TextPaint textPaint, global::Android.Graphics.Rect textRect, CrossTextHorizontalAlignment horizontalAlignment, CrossTextVerticalAlignment verticalAlignment, CrossTextOptions options)
		{
			// Returns the characters between the two layout offsets, or an empty string after
			// logging if the substring cannot be taken.
			string Truncate(int start, int end)
			{
				try
				{
					return textLayout.TextFormatted.SubSequenceFormatted(start, end).ToString();
				}
				catch (Exception ex)
				{
					Logger.Error($"Failed to truncate text ({start}:{end})", ex);
					return string.Empty;
				}
			}

			// Save pairs with the Restore in the finally block, so the clip and translation are
			// undone even on the early return inside the loop.
			_nativeCanvas.Save();

			try
			{
				_nativeCanvas.ClipRect(textRect);

				CalculateTextTranslation(horizontalAlignment, verticalAlignment, textRect, textLayout, out var translationX, out var translationY);
				// After this translation, x 0 is the left edge, centre or right edge of the frame
				// to match the paint's TextAlign, and y 0 is where the layout's top should sit.
				_nativeCanvas.Translate(translationX, translationY);


				for (var i = 0; i < textLayout.LineCount; i++)
				{
					// The top of the next line is this line's bottom in layout coordinates.
					var currentLineBottom = textLayout.GetLineTop(i + 1);

					// Lines are compared with the frame height in layout coordinates; with a
					// 50-pixel frame and line bottoms of 20, 40 and 60 the third line stops the
					// loop.
					if (options.HasFlag(CrossTextOptions.Ellipsize) && textRect.Height() < currentLineBottom)
					{
						// No more point in drawing because we are cut off
						return;
					}

					var start = textLayout.GetLineStart(i);
					var end = textLayout.GetLineVisibleEnd(i);

					// The baseline sits above the line bottom by the line's descent.
					var baseLine = currentLineBottom - textLayout.GetLineDescent(i);

					if (options.HasFlag(CrossTextOptions.Ellipsize))
					{
						if (textLayout.GetEllipsisCount(i) > 0)
						{
							var ellipsizeStart = textLayout.GetEllipsisStart(i);
							// The ellipsis start is relative to the line start, so adding it gives
							// the offset where visible text ends.
							end = start + ellipsizeStart;

							var truncated = $"{Truncate(start, end)}…";
							_nativeCanvas.DrawText(truncated, 0f, baseLine, textPaint);
							continue;
						}

						if (textLayout.GetLineWidth(i) > textRect.Width())
						{
							// We are at the end of the line and it is cut off. This should never happen, but here it is anyway.
							// Ellipsise the end with the remaining width rather than ellipsing the full width to improve utilization.

							var truncated = TextUtils.Ellipsize(Truncate(start, end), textPaint, textRect.Width(), TextUtils.TruncateAt.End);
							_nativeCanvas.DrawText(truncated, 0f, baseLine, textPaint);

							continue;
						}

						var haveMoreLines = i < textLayout.LineCount - 1;
						// Uses the bottom of the following line; in the 50-pixel example, the line
						// ending at 40 sees the next bottom at 60, gets an ellipsis and ends the
						// drawing.
						var isLineCutOff = haveMoreLines && textLayout.GetLineBottom(i + 1) > textRect.Height();

						if (isLineCutOff)
						{
							// This should never happen, but we need to support the resizability as per documentation
							// Set an ellipsis mark and do not draw any additional lines
							var truncated = TextUtils.Ellipsize(
								Truncate(start, end) + '…',
								textPaint,
								textRect.Width(),
								TextUtils.TruncateAt.End);

							_nativeCanvas.DrawText(truncated, 0f, baseLine, textPaint);
							break;
						}
					}

					// Lines that need no ellipsis are drawn straight from the layout's styled text
					// between the line start and its visible end.
					_nativeCanvas.DrawText(textLayout.TextFormatted, start, end, 0f, baseLine, textPaint);
				}
			}
			finally
			{
				_nativeCanvas.Restore();
			}
		}

		/// <summary>
		/// Integer arithmetic: a frame at left 10 and 100 wide gives 60 for Center and 110 for
		/// Right, and middle alignment of a 40-pixel layout in a 100-pixel frame at top 0 gives 30.
		/// </summary>
		private void CalculateTextTranslation(CrossTextHorizontalAlignment horizontalAlignment, CrossTextVerticalAlignment verticalAlignment, global::Android.Graphics.Rect textFrame, Layout textLayout, out int translateX, out int translateY)
		{
			switch (horizontalAlignment)
			{
				case CrossTextHorizontalAlignment.Center:
					translateX = textFrame.Left + (textFrame.Width() / 2);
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
					// A layout taller than the frame gives a negative offset here, and the clip in
					// DrawTextLayout cuts off its top and bottom.
					translateY = textFrame.Top + ((textFrame.Height() - textLayout.Height) / 2);
					break;
				case CrossTextVerticalAlignment.Bottom:
					translateY = textFrame.Top + textFrame.Height() - textLayout.Height;
					break;
				default:
					translateY = textFrame.Top;
					break;
			}
		}

		private TextPaint GetTextPaint(CrossFont font, Color color, CrossTextHorizontalAlignment horizontalAlignment, CrossTextOptions options)
		{
			var cacheKey = ComposeTextPaintCacheKey(font, color, horizontalAlignment, options);
			if (!TextPaintCache.TryGetValue(cacheKey, out var textPaint))
			{
				// Built on a copy of the base paint for the font and options, so setting color and
				// alignment does not change the cached base paint.
				textPaint = new TextPaint(GetTextPaint(font, options))
				{
					Color = color.ToAndroidColor()
				};

				// Alignments not listed keep the base paint's default left alignment.
				switch (horizontalAlignment)
				{
					case CrossTextHorizontalAlignment.Left:
						textPaint.TextAlign = Paint.Align.Left;
						break;
					case CrossTextHorizontalAlignment.Center:
						textPaint.TextAlign = Paint.Align.Center;
						break;
					case CrossTextHorizontalAlignment.Right:
						textPaint.TextAlign = Paint.Align.Right;
						break;
				}

				if (options.HasFlag(CrossTextOptions.Strikethrough))
				{
					textPaint.StrikeThruText = true;
				}


				// The returned paint is shared through the cache, so callers must not change it.
				TextPaintCache[cacheKey] = textPaint;
			}

			return textPaint;
		}

		private TextPaint GetTextPaint(CrossFont font, CrossTextOptions options)
		{
			var cacheKey = ComposeTextPaintCacheKey(font, options);
			if (!TextPaintCache.TryGetValue(cacheKey, out var textPaint))
			{
				// Only the typeface and size are set here; color, alignment and strikethrough are
				// added by the other overload.
				textPaint = new TextPaint(PaintFlags.AntiAlias);

				var typeface = TypefaceProvider.Get(_context, font.Style);
				if (typeface != null)
				{
					textPaint.SetTypeface(typeface);
				}

				// The size is stored in pixels for this context, although the cache key holds only
				// the size in points.
				textPaint.TextSize = _context.ConvertPointsToPixels(font.Size);

				TextPaintCache[cacheKey] = textPaint;
			}

			return textPaint;
		}

		private ulong ComposeTextPaintCacheKey(CrossFont font, Color color, CrossTextHorizontalAlignment horizontalAlignment, CrossTextOptions options)
		{
			// Adds alignment at bit 14 and the red, green, blue and alpha channels in successive
			// bytes from bit 16 up to bit 47 on top of the font-and-options key.
			return ComposeTextPaintCacheKey(font, options) |
				   (ulong)horizontalAlignment << 14 |
				   (ulong)color.Red << 16 |
				   (ulong)color.Green << 24 |
				   (ulong)color.Blue << 32 |
				   (ulong)color.Alpha << 40;
		}

		private ulong ComposeTextPaintCacheKey(CrossFont font, CrossTextOptions options)
		{
			// The whole part of the font size occupies the low bits, the style starts at bit 8 and
			// the options at bit 10; a size of 14 with style 1 gives 14 plus 256.
			return (ulong)font.Size |
				   (ulong)font.Style << 8 |
				   (ulong)options << 10;
		}

		#endregion

		#region Bitmaps

		public void DrawImage(ICrossImage image, CrossRect frame, CrossImageScaling scaling, float opacity = 1f)
		{
			if (!CanDraw || image == null)
			{
				return;
			}

			// Draws nothing until the bitmap has loaded; the invalidate callback brings a later
			// redraw.
			if (TryGetBitmap(image, out var bitmap))
			{
				DrawBitmap(bitmap, frame.Origin, frame.Size, scaling, opacity);
			}
		}

		public void DrawImage(ICrossImage image, CrossPoint location, float opacity = 1f)
		{
			if (!CanDraw || image == null)
			{
				return;
			}

			if (TryGetBitmap(image, out var bitmap))
			{
				// Without a size, the bitmap is drawn at its own pixel size with its top-left
				// corner at the location, and the scaling value is not used.
				DrawBitmap(bitmap, location, null, CrossImageScaling.Stretch, opacity);
			}
		}

		private bool TryGetBitmap(ICrossImage image, out Bitmap bitmap)
		{
			bitmap = null;

			// A stored task that has not completed successfully yields no bitmap, whether it is
			// still running, faulted or canceled.
			if (_bitmapTasks.TryGetValue(image, out var bitmapTask))
			{
				if (bitmapTask.Status != TaskStatus.RanToCompletion)
				{
					return false;
				}

				bitmap = (bitmapTask.Result?.Drawable as BitmapDrawable)?.Bitmap;
				return bitmap != null;
			}

			bitmapTask = LoadBitmapAsync(image);

			// A load that finishes synchronously is used at once and not stored, so Recycle never
			// frees that bitmap.
			if (bitmapTask.Status == TaskStatus.RanToCompletion)
			{
				bitmap = (bitmapTask.Result?.Drawable as BitmapDrawable)?.Bitmap;
				return bitmap != null;
			}

			_bitmapTasks[image] = bitmapTask;
			// The continuation runs however the task ends and posts the invalidate to the main
			// thread, where a redraw finds the stored task finished.
			bitmapTask.ContinueWith(task =>
			{
				MainThreadDispatcher.InvokeStatic(() =>
				{
					_invalidateAction?.Invoke();
				});
			});

			return false;
		}

		private void DrawBitmap(Bitmap bitmap, CrossPoint origin, CrossSize? size, CrossImageScaling scaling, float opacity)
		{
			if (!CanDraw)
			{
				return;
			}

			// Opacity is mapped to an alpha from 0 to 255 on a copy of the shared paint; 0.5 gives
			// 127.
			var paint = opacity >= 1f ? _imagePaint : new Paint(_imagePaint) { Alpha = (int)(opacity * 255) };

			if (size != null)
			{
				var fullFrame = new CrossRect(origin, size.Value);
				// The bitmap's pixel size is converted to points so the source and target frames
				// are computed in the same units as the frame.
				var bitmapSize = new Size(bitmap.Width, bitmap.Height).ToCrossSize(_context);

				CalculateImageSourceAndTargetFrames(fullFrame, bitmapSize, scaling, out var sourceFrame, out var targetFrame);
                // Both frames are converted back to pixel rectangles; the source rectangle selects
                // the part of the bitmap that is drawn into the target.
                _nativeCanvas.DrawBitmap(bitmap, targetFrame.ToNativeRect(_context), sourceFrame.ToNativeRect(_context), paint);
			}
			else
			{
                var drawLocation = origin.ToNativePoint(_context);
                _nativeCanvas.DrawBitmap(bitmap, drawLocation.X, drawLocation.Y, paint);
			}
		}

		private async Task<CrossImageLoader.CrossBitmap> LoadBitmapAsync(ICrossImage image)
		{
			// Default decode options are passed, so the bitmap is decoded without any requested
			// size.
			return await ((ICrossImageLoader<global::Android.Views.View, CrossImageLoader.CrossBitmap>)CrossImageLoader.Instance).GetPlatformBitmapAsync(image, default(CrossBitmapDecodeOptions));
		}

		#endregion

		#region Canvas State

		private class CrossCanvasState : ICrossCanvasState
		{
			/// <summary>
			/// Weak, so a pending state object does not keep the canvas alive.
			/// </summary>
			private WeakReference<Canvas> _canvasReference;

			public CrossCanvasState(WeakReference<Canvas> canvasReference)
			{
				_canvasReference = canvasReference;
			}

			/// <summary>
			/// Restores the canvas once; the reference is cleared so a second Dispose does nothing,
			/// and a collected canvas is skipped.
			/// </summary>
			public void Dispose()
			{
				if (_canvasReference != null)
				{
					if (_canvasReference.TryGetTarget(out var canvas))
					{
						canvas.Restore();
					}

					_canvasReference = null;
				}
			}
		}

		/// <summary>
		/// Each call saves the canvas and must be matched by disposing the returned state, in
		/// reverse order when nested, so that Restore undoes the right translation.
		/// </summary>
		public ICrossCanvasState Translate(CrossPoint offset)
		{
			_nativeCanvas.Save();
            var translate = offset.ToNativePoint(_context);
            _nativeCanvas.Translate(translate.X, translate.Y);

            return new CrossCanvasState(new WeakReference<Canvas>(_nativeCanvas));
		}

		#endregion

		public void Recycle()
		{
			// Destroy all loaded bitmaps
			var imageSources = _bitmapTasks
				.Where(bitmapTaskPair => bitmapTaskPair.Value.Status == TaskStatus.RanToCompletion)
				.Select(bitmapTaskPair => bitmapTaskPair.Key)
				.ToArray();

			foreach (var imageSource in imageSources)
			{
				if (_bitmapTasks.TryGetValue(imageSource, out var task))
				{
					// Bitmaps marked as resource drawables are left alone; other loaded bitmaps
					// are recycled and must not be drawn again.
					if (task.Result != null && !task.Result.IsResourceDrawable)
					{
						(task.Result.Drawable as BitmapDrawable)?.Bitmap?.Recycle();
					}

					// Only completed entries are removed here, so pending loads stay and can still
					// trigger an invalidate.
					_bitmapTasks.Remove(imageSource);
				}
			}
		}

		#region IDisposable

		public void Dispose()
		{
			// Frees completed bitmaps first; Clear then drops pending loads too, and clearing the
			// canvas and callback stops further drawing and redraw requests.
			Recycle();

			_bitmapTasks.Clear();

			_nativeCanvas = null;
			_invalidateAction = null;
		}

		#endregion
	}
}
