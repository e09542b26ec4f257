/*
 * Shows a permission availability state as the background colour of a plain view. Assigning State
 * stores the value and paints the background in the same step, using shared colour constants
 * converted to Android colours; the view draws nothing else.
 */
using System;
using System.Runtime.CompilerServices;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using DorvaLin.Android.Core.Util;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.ConflictChecking;
using static DorvaLin.Core.DSL.ViewModel.Widget.Permissions.ConflictChecking.PermissionAvailabilityState;

namespace DorvaLin.Android.Core.Views.Widget.Permissions {
	[Register("dorvaLin.android.core.views.widget.permissions.PermissionAvailabilityStateIndicatorView")]
	public class PermissionAvailabilityStateIndicatorView : View {
		/// <summary>
		/// Setting this field alone does not change the background; only the State setter does, so
		/// a fresh view shows whatever background its layout or style gives until State is first
		/// assigned.
		/// </summary>
		private PermissionAvailabilityState _state;

		public PermissionAvailabilityState State {
			get => _state;
			// Setting the property recolours the view at once; any state other than Busy or
			// Available makes it transparent.
			set {
				_state = value;
				// Busy and Available come from the static import of PermissionAvailabilityState.
				if (_state == Busy) {
					SetBackgroundColor(Colors.ParticipantAvailabilityBusy.ToAndroidColor());
				} else if (_state == Available) {
					SetBackgroundColor(Colors.ParticipantAvailabilityAvailable.ToAndroidColor());
				} else {
					SetBackgroundColor(global::Android.Graphics.Color.Transparent);
				}
			}
		}

		/// <summary>
		/// Lets the runtime wrap an existing Java instance of this view.
		/// </summary>
		protected PermissionAvailabilityStateIndicatorView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) {}
		/// <summary>
		/// These constructors only pass through to View and never assign State.
		/// </summary>
		public PermissionAvailabilityStateIndicatorView(Context context) : base(context) {}
		public PermissionAvailabilityStateIndicatorView(Context context, IAttributeSet attrs) : base(context, attrs) {}
		public PermissionAvailabilityStateIndicatorView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) {}
		public PermissionAvailabilityStateIndicatorView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) {}
	}
}
