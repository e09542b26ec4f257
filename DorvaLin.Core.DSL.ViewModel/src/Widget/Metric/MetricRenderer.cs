/*
 * Draws a metric tile with an optional caption, a value whose font is sized to fit the width, and
 * an optional reference section under a divider line. The properties are fed from a
 * MetricViewModel through bindings. Changes to the text or the reference flag drop the cached
 * layout and request a new size. Measure rebuilds the text rectangles and divider only when
 * needed, and Draw paints them centred vertically. OnTapped uses the divider position and the
 * offset from the last draw to pick which command to run.
 */
using System;
using System.Windows.Input;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Core.Framework.Common.Drawing.Colors;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Rendering.Binding;
using DorvaLin.Core.Framework.Rendering.Canvas;
using DorvaLin.Core.Framework.Rendering.Renderer;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Metric
{
	public class MetricRenderer : ViewRendererBase, ITapInteractiveRenderer, IBindableRenderer
	{
		#region Properties/Fields
		public Color Background
		{
			get => _background;

			// Unlike the text setters, this always runs, even for an unchanged colour. It
			// recomputes the foreground colours and only redraws, since colour does not affect
			// layout.
			set
			{
				_background = value;
				CalculateColors();
				InvalidateDrawing();
			}
		}
		public override Color BackgroundColor => _background;

		public string Caption
		{
			get => _caption;

			set
			{
				// Equal strings return early, so rebinding the same text does not force a
				// relayout.
				if (_caption == value)
				{
					return;
				}

				_caption = value;
				OnDataChanged();
			}
		}

		public string Value
		{
			get => _value;

			set
			{
				if (_value == value)
				{
					return;
				}

				_value = value;
				OnDataChanged();
			}
		}

		public bool HasReferenceValue
		{
			get => _hasReferenceValue;

			set
			{
				if (_hasReferenceValue == value)
				{
					return;
				}

				_hasReferenceValue = value;
				OnDataChanged();
			}
		}

		public string ReferenceCaption
		{
			get => _referenceCaption;

			set
			{
				if (_referenceCaption == value)
				{
					return;
				}

				_referenceCaption = value;
				OnDataChanged();
			}
		}

		public string ReferenceValue
		{
			get => _referenceValue;

			set
			{
				if (_referenceValue == value)
				{
					return;
				}

				_referenceValue = value;
				OnDataChanged();
			}
		}

		public ICommand ValueTapCommand { get; set; }
		public ICommand ReferenceValueTapCommand { get; set; }
		#endregion

		#region Constants
		private const double NORMAL_FONT_SIZE = 16.0;
		private const double VALUE_FONT_SIZE_MIN = 16.0;
		private const double VALUE_FONT_SIZE_MAX = 40.0;
		private static readonly CrossFont NormalFont = CrossFont.Create(NORMAL_FONT_SIZE, CrossFontStyle.Regular);

		private const double PADDING = 16.0;
		private const double CAPTION_PADDING_BOTTOM = 4.0;
		private const double REFERENCE_DIVIDER_PADDING = 16.0;
		#endregion

		#region Colors
		private static readonly Color TextColorLight = new Color(255, 255, 255, 255);
		private static readonly Color CaptionColorDark = new Color(85, 85, 85, 255);
		private static readonly Color ValueColorDark = new Color(17, 17, 17, 255);
		private static readonly Color DividerColorLight = new Color(255, 255, 255, 204);
		private static readonly Color DividerColorDark = new Color(85, 85, 85, 255);
		#endregion

		#region Fields
		private Color _captionColor;
		private Color _valueColor;

		private CrossPen _dividerPen;

		/// <summary>
		/// Null means the layout must be rebuilt. Draw paints nothing until Measure has filled both
		/// values.
		/// </summary>
		private double? _cachedLayoutWidth;
		private double? _cachedLayoutHeight;

		/// <summary>
		/// Kept so OnTapped can compare tap positions with the divider, which is stored in
		/// unshifted layout coordinates.
		/// </summary>
		private double _lastDrawnYOffset;

		private CrossRect? _captionRect;

		private CrossRect? _valueRect;
		private CrossFont _valueFont;

		private CrossPath _referenceDividerPath;

		private CrossRect? _referenceCaptionRect;
		private CrossRect? _referenceValueRect;

		private Color _background;
		private string _caption;
		private string _value;
		private bool _hasReferenceValue;
		private string _referenceCaption;
		private string _referenceValue;
		#endregion

		/// <summary>
		/// Each renderer property is paired with its view model counterpart, and Apply is called
		/// after all pairs are registered.
		/// </summary>
		public void CreateBindings(IRendererBindingFactory bindingFactory)
		{
			IRendererBindingSet<MetricRenderer, MetricViewModel> bindingSet = bindingFactory.CreateBindingSet<MetricRenderer, MetricViewModel>();
			bindingSet.Bind(renderer => renderer.Background, vm => vm.BackgroundColor);
			bindingSet.Bind(renderer => renderer.Caption, vm => vm.Caption);
			bindingSet.Bind(renderer => renderer.Value, vm => vm.Value);
			bindingSet.Bind(renderer => renderer.HasReferenceValue, vm => vm.HasReferenceValue);
			bindingSet.Bind(renderer => renderer.ReferenceCaption, vm => vm.ReferenceCaption);
			bindingSet.Bind(renderer => renderer.ReferenceValue, vm => vm.ReferenceValue);
			bindingSet.Bind(renderer => renderer.ValueTapCommand, vm => vm.ValueTapCommand);
			bindingSet.Bind(renderer => renderer.ReferenceValueTapCommand, vm => vm.ReferenceValueTapCommand);
			bindingSet.Apply();
		}

		#region Data
		/// <summary>
		/// The cache is cleared as well as invalidating size, because the width check in Measure
		/// alone would reuse the old layout for new text at the same width.
		/// </summary>
		private void OnDataChanged()
		{
			ClearCachedLayout();
			InvalidateSize();
		}
		#endregion

		#region Layout
		private void ClearCachedLayout()
		{
			_cachedLayoutWidth = null;
			_cachedLayoutHeight = null;
		}

		/// <summary>
		/// Caption and value each choose dark or light text by background luminance. The divider
		/// follows the value colour, so light text gets a translucent white divider.
		/// </summary>
		private void CalculateColors()
		{
			_captionColor = BackgroundColor.SelectForegroundColorByWebCompatibleLuminance(CaptionColorDark,
				TextColorLight);
			_valueColor = BackgroundColor.SelectForegroundColorByWebCompatibleLuminance(ValueColorDark,
				TextColorLight);
			Color dividerColor = _valueColor.Equals(TextColorLight) ? DividerColorLight : DividerColorDark;

			_dividerPen = CrossPen.Create(dividerColor, 1);
		}

		/// <summary>
		/// A width of 300 gives an inner width of 268 after the 16-unit padding on both sides. A
		/// width of 32 or less, or an unspecified width, returns an empty size and drops the cache.
		/// </summary>
		public override CrossSize Measure(ICrossMeasuringCanvas measuringCanvas, CrossSizeSpec sizeSpec)
		{
			if (sizeSpec.WidthSpec.Unspecified)
			{
				ClearCachedLayout();
				return CrossSize.Empty;
			}

			double width = sizeSpec.WidthSpec.Dimension;

			double innerWidth = width - (PADDING * 2);

			if (innerWidth <= 0)
			{
				ClearCachedLayout();
				return CrossSize.Empty;
			}

			// Widths within half a unit of the cached one reuse the layout, which avoids
			// remeasuring text for rounding jitter.
			if (!_cachedLayoutWidth.HasValue ||
				!_cachedLayoutHeight.HasValue ||
				Math.Abs(_cachedLayoutWidth.Value - innerWidth) >= 0.5)
			{
				CalculateLayout(measuringCanvas, innerWidth, out double layoutHeight);
				_cachedLayoutWidth = innerWidth;
				_cachedLayoutHeight = layoutHeight;
			}

			// The tile is at least layout height plus vertical padding. For a layout of 88 that is
			// 120, or the offered height if it is larger.
			double height = Math.Max(sizeSpec.HeightSpec.Unspecified ? 0 : sizeSpec.HeightSpec.Dimension,
				_cachedLayoutHeight.Value + (PADDING * 2));

			return new CrossSize(width, height);
		}

		/// <summary>
		/// Rectangles are stacked from y = 0 and shifted right by PADDING. The top padding comes
		/// from the centring in Draw, not from here.
		/// </summary>
		private void CalculateLayout(ICrossMeasuringCanvas measuringCanvas, double width, out double height)
		{
			_captionRect = null;
			_valueRect = null;
			_referenceDividerPath = null;
			_referenceCaptionRect = null;
			_referenceValueRect = null;

			double yPos = 0;

			// Every rectangle spans the full inner width and advances the shared yPos by its
			// measured height, so the call order sets the vertical order.
			CrossRect CalculateTextRect(string text, CrossFont font, int maxLines)
			{
				CrossSize measured = measuringCanvas.MeasureText(text, font, width, maxLines, out _);
				var rect = new CrossRect(PADDING, yPos, width, measured.Height);
				yPos += rect.Height;

				return rect;
			}

			if (!string.IsNullOrEmpty(Caption))
			{
				_captionRect = CalculateTextRect(Caption, NormalFont, 2);
				yPos += CAPTION_PADDING_BOTTOM;
			}

			_valueFont = ScaleFont(measuringCanvas, width, Value, CrossFontStyle.Regular);
			_valueRect = CalculateTextRect(Value, _valueFont, 1);

			// A reference caption alone is enough to show the divider and caption, while the
			// reference value needs HasReferenceValue.
			if (HasReferenceValue || !string.IsNullOrEmpty(ReferenceCaption))
			{
				yPos += REFERENCE_DIVIDER_PADDING;

				// Truncating the y position puts the 1-unit divider on a whole coordinate. The
				// extra 1 added below leaves room for the line itself.
				double referenceDividerYPos = Math.Truncate(yPos);
				_referenceDividerPath = new CrossPath(new CrossPoint(PADDING, referenceDividerYPos));
				_referenceDividerPath.LineTo(new CrossPoint(PADDING + width, referenceDividerYPos));

				yPos += REFERENCE_DIVIDER_PADDING + 1;

				if (!string.IsNullOrEmpty(ReferenceCaption))
				{
					_referenceCaptionRect = CalculateTextRect(ReferenceCaption, NormalFont, 1);
				}

				if (HasReferenceValue)
				{
					_referenceValueRect = CalculateTextRect(ReferenceValue, NormalFont, 1);
				}
			}

			height = yPos;
		}
		#endregion

		/// <summary>
		/// If no layout has been measured yet, Draw returns before painting even the background.
		/// </summary>
		public override void Draw(ICrossCanvas canvas)
		{
			if (!_cachedLayoutWidth.HasValue ||
				!_cachedLayoutHeight.HasValue)
			{
				return;
			}

			var fullRect = new CrossRect(CrossPoint.Origin, canvas.Size);
			canvas.DrawRectangle(fullRect, CrossPen.Clear, CrossBrush.CreateSolid(Background));

			// For a canvas 120 high and a layout 88 high, the offset is 16, which matches the
			// padding Measure adds.
			_lastDrawnYOffset = (canvas.Size.Height - _cachedLayoutHeight.Value) / 2;

			using (canvas.Translate(new CrossPoint(0, _lastDrawnYOffset)))
			{
				// A missing rectangle means that part was not laid out and is skipped. Only the
				// caption is drawn unclipped. The other texts wrap and ellipsize inside their
				// rectangles.
				void DrawText(string text, CrossRect? rect, CrossFont font, Color color, bool multiline = false)
				{
					if (!rect.HasValue)
					{
						return;
					}

					canvas.DrawText(text, rect.Value, font, color, CrossTextHorizontalAlignment.Left,
						CrossTextVerticalAlignment.Middle,
						multiline ? CrossTextOptions.NoClip : (CrossTextOptions.WordWrap | CrossTextOptions.Ellipsize));
				}

				DrawText(Caption, _captionRect, NormalFont, _captionColor, true);
				DrawText(Value, _valueRect, _valueFont, _valueColor);

				if (_referenceDividerPath != null)
				{
					canvas.DrawPath(_referenceDividerPath, _dividerPen, CrossBrush.Clear);
				}

				DrawText(ReferenceCaption, _referenceCaptionRect, NormalFont, _captionColor);
				DrawText(ReferenceValue, _referenceValueRect, NormalFont, _valueColor);
			}
		}

		#region Font scaling
		/// <summary>
		/// The starting size is 10% of the width, clamped to 16–40, so a width of 268 starts at
		/// 26.8. If the text measures 335 wide, it shrinks by the ratio to 21.44. Up to three such
		/// passes run, and the result never goes below 16, even if the text then overflows.
		/// </summary>
		private CrossFont ScaleFont(ICrossMeasuringCanvas measuringCanvas, double availableWidth, string text,
			CrossFontStyle fontStyle)
		{
			double fontSize = Math.Max(VALUE_FONT_SIZE_MIN,
				Math.Min(VALUE_FONT_SIZE_MAX, availableWidth * 0.1));
			CrossSize size = measuringCanvas.MeasureText(text, CrossFont.Create(fontSize, fontStyle));

			for (int i = 3; size.Width > availableWidth && i > 0; i--)
			{
				fontSize *= availableWidth / size.Width;
				size = measuringCanvas.MeasureText(text, CrossFont.Create(fontSize, fontStyle));
			}

			return CrossFont.Create(fontSize < VALUE_FONT_SIZE_MIN ? VALUE_FONT_SIZE_MIN : fontSize, fontStyle);
		}
		#endregion

		#region Interaction
		public void OnTapped(CrossPoint location)
		{
			// The divider is stored before the Draw offset is applied, so that offset is added
			// before comparing with the tap. Taps below the line run the reference command.
			if (_referenceDividerPath != null)
			{
				if (location.Y > _referenceDividerPath.Start.Y + _lastDrawnYOffset)
				{
					ReferenceValueTapCommand?.Execute(null);
					return;
				}
			}

			// Any other tap, including every tap when there is no reference section, runs the
			// value command. A null command is ignored.
			ValueTapCommand?.Execute(null);
		}
		#endregion
	}
}
