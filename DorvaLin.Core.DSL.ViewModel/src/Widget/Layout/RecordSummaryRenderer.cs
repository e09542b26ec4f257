/*
 * Lays out and paints a record summary: a caption and a description stacked at the left, and, when
 * a progress value exists, a circular progress ring with its formatted percentage placed before
 * the text. The four displayed values come from RecordSummaryViewModel through the bindings, and
 * their setters choose between a full remeasure and a repaint. Measure computes and stores the
 * caption and description rectangles and Draw reuses them, so Draw depends on a Measure that ran
 * after the last size-affecting change.
 */
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Rendering.Binding;
using DorvaLin.Core.Framework.Rendering.Canvas;
using DorvaLin.Core.Framework.Rendering.Renderer;
using DorvaLin.Core.Base.Resource;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Layout
{
	public class RecordSummaryRenderer : ViewRendererBase
	{
		private const double CAPTION_FONT_SIZE = 22;
		private const double DESCRIPTION_FONT_SIZE = 18;
		private const double PROGRESS_FONT_SIZE = 16;
		private const int PROGRESS_TEXT_VERTICAL_SPACE = 16;
		private const int CAPTION_DESCRIPTION_HORIZONTAL_SPACE = 5;

		private const double PROGRESS_CIRCLE_RADIUS = 32;
		private const int PROGRESS_CIRCLE_THICKNESS = 6;
		/// <summary>
		/// The ring centre lies one radius right of and below the top-left padding corner, so the
		/// ring's bounding square starts exactly at the padding origin, matching MeasureProgress.
		/// </summary>
		private readonly double _progressCenterX = PROGRESS_CIRCLE_RADIUS + Dimensions.FieldGroupPaddingLeft;
		private readonly double _progressCenterY = PROGRESS_CIRCLE_RADIUS + Dimensions.FieldGroupPaddingTop;

		private CrossRect _captionRect;
		private CrossRect _descriptionRect;

		public override Color BackgroundColor { get; } = Colors.RecordSummaryBackgroundColor;

		private bool HasCaption => !string.IsNullOrEmpty (Caption);

		private bool HasDescription => !string.IsNullOrEmpty (Description);

		private string _caption;

		public string Caption
		{
			get
			{
				return _caption;
			}
			set
			{
				// Equal values return early, so rebinding the same text does not force a new
				// layout pass.
				if (_caption == value)
				{
					return;
				}

				_caption = value;
				InvalidateSize ();
			}
		}

		private string _description;

		public string Description
		{
			get
			{
				return _description;
			}
			set
			{
				if (_description == value)
				{
					return;
				}

				_description = value;
				InvalidateSize ();
			}
		}

		private int? _progress;

		public int? Progress
		{
			get
			{
				return _progress;
			}

			set
			{
				if (_progress == value)
				{
					return;
				}

				// Progress appearing or disappearing shifts where the text starts and can change
				// the height, so only that case needs a new measurement; a change between two
				// values, say 40 to 60, just repaints the ring.
				var visibilityChange = _progress.HasValue != value.HasValue;

				_progress = value;
				if (visibilityChange)
				{
					InvalidateSize ();
				}
				else
				{
					InvalidateDrawing ();
				}
			}
		}

		private string _formattedProgress;

		public string FormattedProgress
		{
			get
			{
				return _formattedProgress;
			}

			set
			{
				if (_formattedProgress == value)
				{
					return;
				}

				// This text is drawn inside the ring, whose size is fixed, so a change only needs
				// a repaint.
				_formattedProgress = value;
				InvalidateDrawing ();
			}
		}

		/// <summary>
		/// Each renderer property is fed from the view model property of the same name, so the
		/// setters above decide how each change is handled.
		/// </summary>
		public override void CreateBindings (IRendererBindingFactory bindingFactory)
		{
			var bindingSet = bindingFactory.CreateBindingSet<RecordSummaryRenderer, RecordSummaryViewModel> ();
			bindingSet.Bind<string> (renderer => renderer.Caption, viewModel => viewModel.Caption);
			bindingSet.Bind<string> (renderer => renderer.Description, viewModel => viewModel.Description);
			bindingSet.Bind<int?> (renderer => renderer.Progress, viewModel => viewModel.Progress);
			bindingSet.Bind<string> (renderer => renderer.FormattedProgress, viewModel => viewModel.FormattedProgress);
			bindingSet.Apply ();
		}

		public override CrossSize Measure (ICrossMeasuringCanvas measuringCanvas, CrossSizeSpec sizeSpec)
		{
			var textLeft = Dimensions.FieldGroupPaddingLeft;

			// With progress, the text starts after the ring plus a gap equal to
			// PROGRESS_FONT_SIZE: textLeft = FieldGroupPaddingLeft + 64 + 16. With a 400-wide spec
			// and padding of 16 on both sides, textLeft is 96 and the available text width is 400
			// - 16 - 96 = 288.
			var progressRect = MeasureProgress ();
			if (Progress.HasValue)
			{
				textLeft += progressRect.Width + PROGRESS_FONT_SIZE;
			}

			var availableTextWidth = sizeSpec.WidthSpec.Dimension - Dimensions.FieldGroupPaddingRight - textLeft;
			// The gap between caption and description is added only when both exist; without a
			// caption the description starts right at the top padding.
			var captionDescriptionVerticalSpace = HasCaption && HasDescription ? CAPTION_DESCRIPTION_HORIZONTAL_SPACE : 0;

			_captionRect = MeasureCaption (measuringCanvas, textLeft, Dimensions.FieldGroupPaddingTop, availableTextWidth);

			var descriptionTop = Dimensions.FieldGroupPaddingTop + _captionRect.Height + captionDescriptionVerticalSpace;
			_descriptionRect = MeasureDescription (measuringCanvas, textLeft, descriptionTop, availableTextWidth);

			// The height is the top padding, the caption bottom padding and the item spacing plus
			// the taller of the 64-high ring and the stacked text; the width is the full width
			// offered by the spec.
			var textHeight = _captionRect.Height + captionDescriptionVerticalSpace + _descriptionRect.Height;

			return new CrossSize (
				sizeSpec.WidthSpec.Dimension,
				Dimensions.FieldGroupPaddingTop + Dimensions.FieldGroupCaptionPaddingBottom + Dimensions.SpaceBetweenItems + System.Math.Max (progressRect.Height, textHeight));
		}

		/// <summary>
		/// Texts are cut with an ellipsis to the rectangles stored by the last Measure.
		/// </summary>
		public override void Draw (ICrossCanvas canvas)
		{
			if (HasCaption)
			{
				canvas.DrawText (Caption, _captionRect, CrossFont.Create (CAPTION_FONT_SIZE), Colors.RecordSummaryCaptionColor, CrossTextHorizontalAlignment.Left, CrossTextVerticalAlignment.Top, CrossTextOptions.EllipsizeEnd);
			}

			if (HasDescription)
			{
				canvas.DrawText (Description, _descriptionRect, CrossFont.Create (DESCRIPTION_FONT_SIZE), Colors.RecordSummaryDescriptionColor, CrossTextHorizontalAlignment.Left, CrossTextVerticalAlignment.Top, CrossTextOptions.EllipsizeEnd);
			}

			if (Progress.HasValue)
			{
				DrawProgress (canvas);
			}
		}

		/// <summary>
		/// Without progress this returns a zero rectangle, so the ring plays no part in the height
		/// comparison in Measure.
		/// </summary>
		private CrossRect MeasureProgress ()
		{
			if (!Progress.HasValue)
			{
				return new CrossRect (0, 0, 0, 0);
			}

			var position = new CrossPoint (Dimensions.FieldGroupPaddingLeft, Dimensions.FieldGroupPaddingTop);
			var size = new CrossSize (PROGRESS_CIRCLE_RADIUS * 2, PROGRESS_CIRCLE_RADIUS * 2);
			return new CrossRect (position, size);
		}

		private CrossRect MeasureCaption (ICrossMeasuringCanvas measuringCanvas, double textLeft, double captionTop, double availableTextWidth)
		{
			if (!HasCaption)
			{
				return new CrossRect (0, 0, 0, 0);
			}

			var origin = new CrossPoint (textLeft, captionTop);
			var size = measuringCanvas.MeasureText (Caption, CrossFont.Create (CAPTION_FONT_SIZE), availableTextWidth);

			return new CrossRect (origin, size);
		}

		private CrossRect MeasureDescription (ICrossMeasuringCanvas measuringCanvas, double textLeft, double descriptionTop, double availableTextWidth)
		{
			if (!HasDescription)
			{
				return new CrossRect (0, 0, 0, 0);
			}

			var origin = new CrossPoint (textLeft, descriptionTop);
			var size = measuringCanvas.MeasureText (Description, CrossFont.Create (DESCRIPTION_FONT_SIZE), availableTextWidth);

			return new CrossRect (origin, size);
		}

		/// <summary>
		/// The ring is painted in three layers whose order matters: a full disk in the track
		/// colour, a pie slice in the progress colour, then a smaller disk in the widget background
		/// colour that covers the centre. This leaves a band PROGRESS_CIRCLE_THICKNESS wide, with
		/// radius 32 outside and 26 inside.
		/// </summary>
		private void DrawProgress (ICrossCanvas canvas)
		{
			var center = new CrossPoint (_progressCenterX, _progressCenterY);

			// background circle
			var backgroundPath = new CrossPath (new CrossPoint (_progressCenterX, Dimensions.FieldGroupPaddingTop));
			backgroundPath.ArcTo (center, PROGRESS_CIRCLE_RADIUS, -System.Math.PI / 2, System.Math.PI * 2);
			canvas.DrawPath (backgroundPath, CrossPen.Clear, CrossBrush.CreateSolid (Colors.RecordSummaryProgressBackgroundColor));

			// progress circle
			var progressAngle = System.Math.PI * 2 * ((double)Progress.Value / 100);
			var progressPath = new CrossPath (center);
			progressPath.LineTo (new CrossPoint (_progressCenterX, Dimensions.FieldGroupPaddingTop));
			progressPath.ArcTo (center, PROGRESS_CIRCLE_RADIUS, -System.Math.PI / 2, progressAngle);
			progressPath.Close ();
			canvas.DrawPath (progressPath, CrossPen.Clear, CrossBrush.CreateSolid (Colors.RecordSummaryProgressColor));

			// background inner circle
			var innerBackgroundPath = new CrossPath (new CrossPoint (_progressCenterX, Dimensions.FieldGroupPaddingTop));
			innerBackgroundPath.ArcTo (center, PROGRESS_CIRCLE_RADIUS - PROGRESS_CIRCLE_THICKNESS, -System.Math.PI / 2, System.Math.PI * 2);
			canvas.DrawPath (innerBackgroundPath, CrossPen.Clear, CrossBrush.CreateSolid (Colors.RecordSummaryBackgroundColor));

			// progress value text
			var progressTextRect = center.RectFromCenter (new CrossSize (PROGRESS_CIRCLE_RADIUS * 2, PROGRESS_CIRCLE_RADIUS * 2));
			canvas.DrawText (FormattedProgress, progressTextRect, CrossFont.Create (PROGRESS_FONT_SIZE, CrossFontStyle.Bold), Colors.RecordSummaryProgressValueColor, CrossTextHorizontalAlignment.Center, CrossTextVerticalAlignment.Center, CrossTextOptions.None);
		}
	}
}
