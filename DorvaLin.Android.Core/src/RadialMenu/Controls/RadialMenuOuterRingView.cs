/*
 * Draws the outer ring. It fills a grey disc, paints one pie wedge per menu item in that item's
 * Color, then erases the centre with a Clear-mode circle, leaving a band. Initialize supplies the
 * start angle and items, and SetSize supplies the size. SetSize must run before drawing, because
 * it creates _mainRect, which DrawArc uses.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace DorvaLin.Android.Core.RadialMenu.Controls
{
	[Register("dorvaLin.android.core.radialMenu.controls.RadialMenuOuterRingView")]
	public class RadialMenuOuterRingView : View
	{
		private RectF _mainRect;
		private Paint _mainPaint;
		private Paint _clearPaint;

		private float _initRotation;
		private List<RadialMenuItem> _menuItems;

		private float _size;

		public RadialMenuOuterRingView(Context context)
			: base(context)
		{
			Setup();
		}

		public RadialMenuOuterRingView(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
			Setup();
		}

		public RadialMenuOuterRingView(Context context, IAttributeSet attrs, int defStyle)
			: base(context, attrs, defStyle)
		{
			Setup();
		}

		private void Setup()
		{
			_mainPaint = new Paint(PaintFlags.AntiAlias);
			_mainPaint.SetStyle(Paint.Style.Fill);
			_clearPaint = new Paint(PaintFlags.AntiAlias);
			_clearPaint.SetStyle(Paint.Style.Fill);
			// Clear mode sets the covered pixels to transparent instead of painting a colour,
			// which is what hollows out the ring.
			_clearPaint.SetXfermode(new PorterDuffXfermode(PorterDuff.Mode.Clear));
		}

		public void Initialize(float initRotation, List<RadialMenuItem> menuItems)
		{
			_initRotation = initRotation;
			_menuItems = menuItems;
		}

		protected override void OnDraw(Canvas canvas)
		{
			var sectionSize = 360f / RadialMenuParameters.NumberOfSections;

			_mainPaint.Color = RadialMenuParameters.EmptySectionColor;
			canvas.DrawCircle(_size / 2, _size / 2, _size / 2, _mainPaint);

			// With no items only the empty grey disc is drawn. The centre is not cleared on this
			// path.
			if (_menuItems == null)
			{
				return;
			}

			for (var i = 0; i < _menuItems.Count; i++)
			{
				var item = _menuItems[i];
				_mainPaint.Color = item.Color;

				// Wedge i spans sectionSize degrees centred on initRotation + i*sectionSize.
				// Example: -90 with 8 sections gives the first wedge from -112.5° to -67.5°. Items
				// beyond NumberOfSections wrap round and paint over earlier wedges.
				canvas.DrawArc(_mainRect, _initRotation - sectionSize / 2 + (i * sectionSize), sectionSize, true,
					_mainPaint);
			}

			//draw inner circle to make ring
			canvas.DrawCircle(_size / 2, _size / 2, _size / 2 - _size * RadialMenuParameters.OuterRingSize / 2,
				_clearPaint);
		}

		/// <summary>
		/// This also rebuilds the arc bounds to the new size. It does not invalidate.
		/// </summary>
		public void SetSize(float size)
		{
			_size = size;
			_mainRect = new RectF(0, 0, size, size);
		}
	}
}
