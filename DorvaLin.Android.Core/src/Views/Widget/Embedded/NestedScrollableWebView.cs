/*
 * A WebView nested in a scrolling parent that keeps vertical touch moves to itself. The parent may
 * take over only when the page is at its top and the finger pulls down, or at its bottom and the
 * finger pushes up. Each touch records its vertical movement. The over-scroll callback combines
 * the sign of that movement with the clamped flag to set the top and bottom flags that the next
 * move checks.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Webkit;

namespace DorvaLin.Android.Core.Views.Widget.Embedded
{
	public class NestedScrollableWebView : WebView
	{
		private float _lastVerticalPosition;
		private float _lastVerticalOffset;

		private bool _scrolledToTop;
		private bool _scrolledToBottom;

		public NestedScrollableWebView(Context context) : base(context.ApplicationContext)
		{
		}

		public NestedScrollableWebView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public NestedScrollableWebView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
		}

		protected override void OnOverScrolled(int scrollX, int scrollY, bool clampedX, bool clampedY)
		{
			// A negative offset means the finger moved up, scrolling toward the bottom, so a
			// clamped Y marks the bottom; a positive offset marks the top in the same way.
			if (_lastVerticalOffset < 0)
			{
				_scrolledToTop = false;
				_scrolledToBottom = clampedY;
			}
			else if (_lastVerticalOffset > 0)
			{
				_scrolledToBottom = false;
				_scrolledToTop = clampedY;
			}
			base.OnOverScrolled(scrollX, scrollY, clampedX, clampedY);
		}

		public override bool OnTouchEvent(MotionEvent e)
		{
			if (ShouldDisallowTouchInterception(e))
			{
				this.RequestDisallowInterceptTouchEvent(true);
			}
			return base.OnTouchEvent(e);
		}

		private bool ShouldDisallowTouchInterception(MotionEvent e)
		{
			// The offset is measured from the previous touch event of any action; Y 300 then 320
			// gives +20, a downward pull. Returning false leaves the parent free to intercept the
			// gesture.
			var verticalOffset = e.GetY() - _lastVerticalPosition;
			_lastVerticalPosition = e.GetY();
			_lastVerticalOffset = verticalOffset;

			if (e.Action != MotionEventActions.Move)
			{
				return false;
			}

			if (verticalOffset > 0 && _scrolledToTop) // at top.
			{
				return false;
			}

			if (verticalOffset < 0 && _scrolledToBottom) // at bottom.
			{
				return false;
			}

			return true;
		}
	}
}
