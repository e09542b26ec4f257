/*
 * Draws the inner disc that sits inside the outer ring, plus divider lines from the centre to the
 * disc edge. SetSize and Initialize only store values and do not invalidate, so both must be
 * called before the view is drawn. With _size still 0 every radius is 0 and nothing visible
 * appears.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Java.Lang;

namespace DorvaLin.Android.Core.RadialMenu.Controls
{
	[Register("dorvaLin.android.core.radialMenu.controls.RadialMenuInnerCircleView")]
	public class RadialMenuInnerCircleView : View
	{
		private Paint _mainPaint;
		private Paint _linePaint;

		private float _size;
		private float _initRotation;
		private int _numberOfLines;

		public RadialMenuInnerCircleView(Context context)
			: base(context)
		{
			Setup();
		}

		public RadialMenuInnerCircleView(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
			Setup();
		}

		public RadialMenuInnerCircleView(Context context, IAttributeSet attrs, int defStyle)
			: base(context, attrs, defStyle)
		{
			Setup();
		}

		private void Setup()
		{
			_mainPaint = new Paint(PaintFlags.AntiAlias)
			{
				AntiAlias = true
			};
			_mainPaint.SetStyle(Paint.Style.Fill);
			_mainPaint.Color = new Color(RadialMenuParameters.InnerCircleBackgroundColor);

			_linePaint = new Paint(PaintFlags.AntiAlias)
			{
				AntiAlias = true
			};
			_linePaint.SetStyle(Paint.Style.Fill);
			// The 2-pixel stroke width is what gives the divider lines their thickness in
			// DrawLine.
			_linePaint.StrokeWidth = 2;
			_linePaint.Color = RadialMenuParameters.LineColor;
		}

		public void Initialize(float initRotation, int numberOfLines)
		{
			_initRotation = initRotation;
			_numberOfLines = numberOfLines;
		}

		protected override void OnDraw(Canvas canvas)
		{
			var halfSize = _size / 2;
			canvas.DrawCircle(halfSize, halfSize, halfSize - _size * RadialMenuParameters.OuterRingSize / 2, _mainPaint);

			// Example: size 400 with OuterRingSize 0.15 gives 200 - 30 = 170. That is the same
			// radius as the disc above, so the lines stop exactly at the ring.
			var innerRadius = halfSize - _size * RadialMenuParameters.OuterRingSize / 2;
			var sectionSize = 360f / RadialMenuParameters.NumberOfSections;
			for (var i = 0; i < _numberOfLines; i++)
			{
				// Offsetting by half a section puts each line on a boundary between sections
				// centred at initRotation + i*sectionSize. Example: initRotation -90 with 8
				// sections (45° each) puts the first line at -112.5°.
				var angle = _initRotation - sectionSize / 2 + i * sectionSize;
				var outerX = (float)(halfSize + Math.Cos(Math.ToRadians(angle)) * innerRadius);
				var outerY = (float)(halfSize + Math.Sin(Math.ToRadians(angle)) * innerRadius);
				canvas.DrawLine(halfSize, halfSize, outerX, outerY, _linePaint);
			}
		}

		public void SetSize(float size)
		{
			_size = size;
		}
	}
}
