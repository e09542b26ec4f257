/*
 * Draws a single coloured wedge pointing straight up, inset from the outer ring by the selector
 * padding, with its middle erased. What is left is a thin selector band. Setting Color
 * invalidates, so recolouring redraws at once, and the default Transparent draws nothing visible.
 * SetSize must run first, because it creates _mainRect.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace DorvaLin.Android.Core.RadialMenu.Controls
{
	[Register("dorvaLin.android.core.radialMenu.controls.RadialMenuSelectionArcView")]
	public class RadialMenuSelectionArcView : View
	{
		private RectF _mainRect;
		private Paint _mainPaint;
		private Paint _clearPaint;

		private float _size;
		private Color _color = Color.Transparent;

		public Color Color
		{
			get => _color;
			set
			{
				_color = value;
				Invalidate();
			}
		}

		public RadialMenuSelectionArcView(Context context)
			: base(context)
		{
			Setup();
		}

		public RadialMenuSelectionArcView(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
			Setup();
		}

		public RadialMenuSelectionArcView(Context context, IAttributeSet attrs, int defStyle)
			: base(context, attrs, defStyle)
		{
			Setup();
		}

		private void Setup()
		{
			// A software layer makes the view draw into its own offscreen bitmap, so the Clear
			// circle below erases only this view's wedge.
			SetLayerType(LayerType.Software, null);
			_mainPaint = new Paint(PaintFlags.AntiAlias)
			{
				AntiAlias = true
			};
			_mainPaint.SetStyle(Paint.Style.Fill);

			_clearPaint = new Paint(PaintFlags.AntiAlias);
			_clearPaint.SetStyle(Paint.Style.Fill);
			_clearPaint.SetXfermode(new PorterDuffXfermode(PorterDuff.Mode.Clear));
		}

		protected override void OnDraw(Canvas canvas)
		{
			var sectionSize = 360f / RadialMenuParameters.NumberOfSections;

			_mainPaint.Color = _color;

			// Android measures angles clockwise from three o'clock, so -90 centres the wedge at
			// twelve o'clock. With 8 sections it spans -112.5° to -67.5°.
			canvas.DrawArc(_mainRect, -90 - sectionSize / 2, sectionSize, true, _mainPaint);

			//draw inner circle to make ring
			var halfSize = _size / 2;
			// Example with the default parameters and size 400: 200 * (0.15 + 0.03 + 0.02) = 40,
			// so the cleared radius is 160.
			var outerRingWidth = halfSize * (RadialMenuParameters.OuterRingSize + RadialMenuParameters.SelectorPadding +
											 RadialMenuParameters.SelectorSize);
			canvas.DrawCircle(halfSize, halfSize, halfSize - outerRingWidth, _clearPaint);
		}

		public void SetSize(float size)
		{
			_size = size;
			var strokeWidth = (int)(size * RadialMenuParameters.OuterRingSize / 2);
			// With size 400, padding is 200 * 0.18 = 36, giving a wedge radius of 164. After
			// clearing to 160, the visible band is 4 pixels, which is SelectorSize of the half
			// size.
			var padding = size / 2 * (RadialMenuParameters.OuterRingSize + RadialMenuParameters.SelectorPadding);
			_mainRect = new RectF(padding, padding, size - padding, size - padding);
			_mainPaint.StrokeWidth = strokeWidth;
		}
	}
}
