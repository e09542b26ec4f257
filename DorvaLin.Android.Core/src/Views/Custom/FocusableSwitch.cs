/*
 * A Switch that, on each toggle, briefly makes itself focusable, requests focus both normally and
 * from touch, and then clears both focusable flags. This pulls focus away from other views, such
 * as a text field, without leaving the switch reachable by focus navigation afterwards.
 */
namespace DorvaLin.Android.Core.Views.Custom
{
	using System;

	using global::Android.Content;
	using global::Android.Runtime;
	using global::Android.Util;
	using global::Android.Widget;

	using Java.Interop;

	[Register("dorvaLin.android.core.views.custom.FocusableSwitch")]
	public class FocusableSwitch : Switch
	{
		public FocusableSwitch(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public FocusableSwitch(Context context) : base(context)
		{
		}

		public FocusableSwitch(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public FocusableSwitch(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
		}

		public FocusableSwitch(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
		{
		}

		public override void Toggle()
		{
			base.Toggle();

			Focusable = true;
			FocusableInTouchMode = true;
			RequestFocus();
			RequestFocusFromTouch();
			Focusable = false;
			FocusableInTouchMode = false;
		}
	}
}
