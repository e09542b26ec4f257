/*
 * Shows an online meeting field as a single button whose label and click command are bound from an
 * OnlineMeetingViewModel. A touch handler dims the button for visual feedback. It never consumes
 * the event, so the normal click still reaches the bound command. The handler is attached in the
 * constructor and removed when the view leaves the window.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.Framework.Widget.View;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;

namespace DorvaLin.Android.Core.Views.Widget.Field.Read
{
	[WidgetViewFor(typeof(OnlineMeetingViewModel))]
	public sealed class OnlineMeetingReadFieldView : BindingOwnerFrameLayout, IBindingOwnerWidgetView
	{
		private readonly Button _button;

		public OnlineMeetingReadFieldView(Context context) : base(context)
		{
            var view = Inflate(Context, Resource.Layout.Widget_Field_OnlineMeeting_Read, this);

            _button = view.FindViewById<Button>(Resource.Id.onlineMeetingButton);
            _button.Touch += OnTouch;
		}

        /// <summary>
        /// Down gives 0.5 alpha and HoverEnter 0.75. Every other action, including Move, Up and
        /// Cancel, sets alpha back to 1, so the pressed look lasts only until the finger moves or
        /// lifts.
        /// </summary>
        private void OnTouch(object sender, TouchEventArgs e)
        {
            if (e.Event?.Action == null)
            {
                e.Handled = false;
                return;
            }

            switch (e.Event.Action)
            {
                case MotionEventActions.Down:
                    _button.Alpha = 0.5f;
                    break;

                case MotionEventActions.HoverEnter:
                    _button.Alpha = 0.75f;
                    break;

                default:
                    _button.Alpha = 1f;
                    break;
            }

            // Leaving the event unhandled lets the button's own touch processing run, which is
            // what raises Click.
            e.Handled = false;
        }

		public void SetBindings(DorvaLin.Core.Framework.Widget.WidgetViewModel viewModel)
		{
			BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);

			var set = this.CreateBindingSet<OnlineMeetingReadFieldView, OnlineMeetingViewModel>();

			set.Bind(_button)
				.For(t => t.Text)
				.To(vm => vm.OpenOnlineMeetingButtonLabel)
				.OneWay();

			set.Bind(_button).For("Click").To(vm => vm.OpenOnlineMeetingCommand).OneWay();

			set.Apply();
		}

        /// <summary>
        /// Unsubscribes the handler that the constructor added.
        /// </summary>
        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();

            if (_button != null)
            {
                _button.Touch -= OnTouch;
            }
        }
    }
}
