/*
 * Draws a circular centre disc. It clips to a circle whose diameter is the view's Width, fills it
 * with the inner background colour, then scales Drawable so its shorter side equals that width and
 * centres it. Only Width is read, so the view is treated as square.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace DorvaLin.Android.Core.RadialMenu.Controls
{
	[Register("dorvaLin.android.core.radialMenu.controls.RadialMenuCenterView")]
	public class RadialMenuCenterView : View
	{
		public Drawable Drawable { get; set; }

		public RadialMenuCenterView(Context context)
			: base(context)
		{
		}

		public RadialMenuCenterView(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}

		public RadialMenuCenterView(Context context, IAttributeSet attrs, int defStyle)
			: base(context, attrs, defStyle)
		{
		}

		protected override void OnDraw(Canvas canvas)
		{
			var parentSize = Width;
			// A zero width would give a zero-radius clip. Returning here comes before Save, so
			// nothing needs restoring.
			if (parentSize == 0)
			{
				return;
			}

			canvas.Save();
			try
			{
				var path = new Path();
				var halfSize = parentSize / 2f;
				path.AddCircle(halfSize, halfSize, halfSize, Path.Direction.Cw);
				canvas.ClipPath(path);
				var paint = new Paint()
				{
					Color = RadialMenuParameters.InnerCircleBackgroundColor
				};
				canvas.DrawRect(new Rect(0, 0, parentSize, parentSize), paint);
				if (Drawable == null)
				{
					return;
				}

				// Example: a 100x200 drawable in a 50-pixel view gives a ratio of 2. It is drawn
				// at 50x100 and shifted by (0, -25), and the circular clip crops the overflow.
				var innerImageRatio = Math.Min(Drawable.IntrinsicWidth, Drawable.IntrinsicHeight) / (float)parentSize;
				// A drawable whose shorter intrinsic side is 0 gives a ratio of 0, which the
				// divisions below would divide by.
				if (innerImageRatio == 0)
				{
					return;
				}

				var innerImageWidth = (int)(Drawable.IntrinsicWidth / innerImageRatio);
				var innerImageHeight = (int)(Drawable.IntrinsicHeight / innerImageRatio);

				canvas.Translate((parentSize - innerImageWidth) / 2f, (parentSize - innerImageHeight) / 2f);
				Drawable.SetBounds(0, 0, innerImageWidth, innerImageHeight);
				Drawable.Draw(canvas);
			}
			finally
			{
				// Being in finally, this pairs with Save on every path, including the early
				// returns, so the clip and translation never leak into later drawing.
				canvas.Restore();
			}
		}
	}
}
