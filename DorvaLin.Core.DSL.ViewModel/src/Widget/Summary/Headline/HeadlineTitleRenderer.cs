/*
 * Draws a headline title string: the main title at size 22 in the caption color, otherwise size 18
 * in the description color. Value and IsMainTitle are bound from HeadlineTitleViewModel. Each
 * setter invalidates the size, so a new text or style is re-measured. Measure and Draw both get
 * the font from GetTextParameters, so the drawn text matches the measured text.
 */
using System.Linq.Expressions;
using DorvaLin.Core.Framework.Common.Drawing;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Rendering.Binding;
using DorvaLin.Core.Framework.Rendering.Canvas;
using DorvaLin.Core.Framework.Rendering.Renderer;
using DorvaLin.Core.Base.Resource;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Summary.Headline
{
	public class HeadlineTitleRenderer : ViewRendererBase, IBindableRenderer
	{
		private const int FONTSIZE_MAIN = 22;
		private const int FONTSIZE_SMALL = 18;

		private string _value;
		private bool _isMainTitle;

		public override Color BackgroundColor => Color.Transparent;

		public string Value
		{
			get { return _value; }
			set
			{
				_value = value;
				InvalidateSize();
			}
		}

		public bool IsMainTitle
		{
			get { return _isMainTitle; }
			set
			{
				_isMainTitle = value;
				InvalidateSize();
			}
		}

		public void CreateBindings(IRendererBindingFactory bindingFactory)
		{
			var set = bindingFactory.CreateBindingSet<HeadlineTitleRenderer, HeadlineTitleViewModel>();

			set.Bind(renderer => renderer.Value, viewModel => viewModel.Value);
			set.Bind(renderer => renderer.IsMainTitle, viewModel => viewModel.IsMainTitle);

			set.Apply();
		}

		public override CrossSize Measure(ICrossMeasuringCanvas measuringCanvas, CrossSizeSpec sizeSpec)
		{
			// Null or empty text measures as empty and, in Draw, draws nothing.
			if (string.IsNullOrEmpty(Value))
				return CrossSize.Empty;

			var parameters = GetTextParameters();

			CrossSize size;
			// Without a width limit the text is measured freely; otherwise it is measured against
			// the spec width.
			if (sizeSpec.WidthSpec.Unspecified)
				size = measuringCanvas.MeasureText(Value, parameters.font);
			else
				size = measuringCanvas.MeasureText(Value, parameters.font, sizeSpec.WidthSpec.Dimension);

			// An exact spec reports the spec width. At-most or unspecified reports the text's
			// width, so at most 200 with text 120 wide gives 120.
			return new CrossSize(sizeSpec.WidthSpec.Unspecified || sizeSpec.WidthSpec.IsAtMost ? size.Width : sizeSpec.WidthSpec.Dimension, size.Height);
		}

		public override void Draw(ICrossCanvas canvas)
		{
			if (string.IsNullOrEmpty(Value))
				return;

			var parameters = GetTextParameters();

			// Fills the whole canvas from its origin; the layouter sized the canvas from Measure.
			canvas.DrawText(Value, new CrossRect(CrossPoint.Origin, canvas.Size), parameters.font, parameters.color);
		}

		private (CrossFont font, Color color) GetTextParameters()
		{
			if (!IsMainTitle)
				return (CrossFont.Create(FONTSIZE_SMALL), Colors.RecordSummaryDescriptionColor);
			else
				return (CrossFont.Create(FONTSIZE_MAIN), Colors.RecordSummaryCaptionColor);
		}
	}
}
