/*
 * A LinearLayout that draws an input field's underline as a single child view, colored and shown
 * according to the field's state. Init creates the child hidden, builds a scaleX animator from 0
 * to 1, and then adds the child. Warning and Error show the line at once in their indicator
 * colors. Default picks its look from the stored focus flag: SwitchToFocusedState grows the line
 * from its center, and SwitchToNormalState hides it. SetFocusState therefore has to be called
 * before FieldState is set to Default for the right look to be chosen.
 */
namespace DorvaLin.Android.Core.Views.Custom
{
	using System;

	using global::Android.Animation;
	using global::Android.Content;
	using global::Android.Runtime;
	using global::Android.Util;
	using global::Android.Views;
	using global::Android.Widget;

	using DorvaLin.Android.Core.Util;
	using DorvaLin.Core.DSL.ViewModel.Widget.Field;
	using DorvaLin.Core.Base.Resource;

	using Color = global::Android.Graphics.Color;

	[Register("dorvaLin.android.core.views.custom.InputUnderLine")]
	public class InputUnderLine : LinearLayout
	{
		public const int ANIMATION_DURATION = 250;

		private View _animatedLineView;
		private ObjectAnimator _lineAnimation;
		private FieldState _fieldState;

		private bool _isInFocus;

		public InputUnderLine(Context context) : base(context)
		{
			Init();
		}

		public InputUnderLine(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Init();
		}

		public FieldState FieldState
		{
			get
			{
				return _fieldState;
			}
			set
			{
				// A disabled underline ignores state changes entirely and keeps its old state, so
				// enabling it later does not replay a missed change.
				if (!Enabled || _fieldState == value)
				{
					return;
				}

				_fieldState = value;
				HandleStateChange();
			}
		}

		private void HandleStateChange()
		{
			// FieldState values other than these three leave the line as it is.
			switch (_fieldState)
			{
				case FieldState.Warning:
					ShowRecommendedIndicator();
					break;
				case FieldState.Error:
					ShowMandatoryIndicator();
					break;
				case FieldState.Default:
					HandleDefaultState();
					break;
			}
		}

		private void ShowIndicator(Color color)
		{
			_animatedLineView.SetBackgroundColor(color);
			_animatedLineView.Visibility = ViewStates.Visible;
		}

		private void ShowRecommendedIndicator()
		{
			ShowIndicator(Colors.WarningIndicatorColor.ToAndroidColor());
		}

		private void ShowMandatoryIndicator()
		{
			ShowIndicator(Colors.ErrorIndicatorColor.ToAndroidColor());
		}

		private void HandleDefaultState()
		{
			if (_isInFocus)
			{
				SwitchToFocusedState();
			}
			else
			{
				SwitchToNormalState();
			}
		}

		private void Init()
		{
			CreateAnimatedLineView();
			LoadAnimation();
			AddView(_animatedLineView);
		}

		private void LoadAnimation()
		{
			_lineAnimation = ObjectAnimator.OfFloat(_animatedLineView, "scaleX", 0f, 1f);
			_lineAnimation.SetDuration(ANIMATION_DURATION);
		}

		private void CreateAnimatedLineView()
		{
			_animatedLineView = new View(Context)
			{
				LayoutParameters = (new LinearLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent)), 
				Visibility = ViewStates.Gone
			};
			_animatedLineView.SetBackgroundColor(Colors.FieldWidgetInputLineFocused.ToAndroidColor());
		}

		public void SwitchToFocusedState()
		{
			// Focus changes are ignored while Warning or Error is shown, so the indicator color is
			// not overwritten.
			if (FieldState == FieldState.Default)
			{
				_animatedLineView.SetBackgroundColor(Colors.FieldWidgetInputLineFocused.ToAndroidColor());
				DoAnimation();
			}
		}

		private void DoAnimation()
		{
			_animatedLineView.Visibility = ViewStates.Visible;
			// The pivot is placed at half the width, so the line grows outward from the center.
			// For example, a 400px width gives a pivot of 200. Before layout the width is 0, so
			// the pivot sits at the left edge.
			_animatedLineView.PivotX = Convert.ToSingle(((double)Width) * 0.5);
			_lineAnimation.Start();
		}

		public void SwitchToNormalState()
		{
			if (FieldState == FieldState.Default)
			{
				_animatedLineView.SetBackgroundColor(Colors.FieldWidgetInputLine.ToAndroidColor());
				_animatedLineView.Visibility = ViewStates.Gone;
			}
		}

		public void SetFocusState(bool isInFocus)
		{
			// This only records the flag and does not redraw; the Switch methods or a later
			// Default state apply it.
			_isInFocus = isInFocus;
		}
	}
}
