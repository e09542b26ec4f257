/*
 * Drives the login type selection screen. Logo, title, a custom-server hint label, a product link
 * and a demo login button are bound one way to the view model. The LoginCommands property is a
 * binding target whose setter rebuilds a lazily found stack panel with one inflated button per
 * command. A touch handler, added when the view is attached to a window and removed when it is
 * detached, dims the custom-server label while it is hovered or pressed.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Java.Lang;
using DorvaLin.CrossApp.Core.Login.Fragments;
using DorvaLin.Android.Core.Login.Views;
using DorvaLin.Android.Core.Views.Controls.Panel;
using DorvaLin.Core.Framework.Common.Executable;

namespace DorvaLin.Android.Core.Login.Fragments
{
	[Register("dorvaLin.android.core.login.fragments.LoginTypeSelectionFragmentView")]
    public class LoginTypeSelectionFragmentView : LoginFragmentViewBase
	{
		private ImageView _logoView;
        private TextView _title;
		private TextView _customServerText;
		private StackPanelControl _buttonsStackPanel;
		private readonly LayoutInflater _layoutInflater;
		private TextView _productLinkLabel;
		private Button _demoLoginButton;

		private IEnumerable<LabeledCommand> _loginCommands;
		/// <summary>
		/// Bound from the view model's LoginCommands; every assignment, including null, rebuilds
		/// the buttons.
		/// </summary>
		public IEnumerable<LabeledCommand> LoginCommands
	    {
		    get => _loginCommands;
		    set
		    {
			    _loginCommands = value;
			    UpdateLoginButtons();
		    }
	    }

		public LoginTypeSelectionFragmentView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			_layoutInflater = LayoutInflater.From(context);
		}

        public override void SetBindings(LoginFragmentViewModel viewModel)
		{
			_logoView = FindViewById<ImageView>(Resource.Id.productLogo);
			_title = FindViewById<TextView>(Resource.Id.title);
			_customServerText = FindViewById<TextView>(Resource.Id.customServerLabel);
			_productLinkLabel = FindViewById<TextView>(Resource.Id.productLinkLabel);
			_demoLoginButton = FindViewById<Button>(Resource.Id.demoLoginButton);

			BindingContext = new MvxBindingContext(viewModel);
            var bindingSet = this.CreateBindingSet<LoginTypeSelectionFragmentView, LoginTypeSelectionFragmentViewModel>();

			// CrossImage is a named custom binding target for the logo image rather than a
			// property of ImageView.
			bindingSet.Bind(_logoView).For("CrossImage").To(vm => vm.Logo).OneWay();
			bindingSet.Bind(_title).For(view => view.Text).To(vm => vm.Title).OneWay();
			// The custom-server label acts as a link: Click runs HintTextCommand, and its
			// visibility and styled text come from the view model.
			bindingSet.Bind(_customServerText).For("Click").To(vm => vm.HintTextCommand).OneWay();
            bindingSet.Bind(_customServerText).For(view => view.Visibility).To(vm => vm.HintTextVisible).WithConversion("Visibility").OneWay();
            bindingSet.Bind(_customServerText).For(view => view.TextFormatted).To(vm => vm.HintText).WithConversion("CrossStyledText").OneWay();
			bindingSet.Bind(this).For(view => view.LoginCommands).To(vm => vm.LoginCommands).OneWay();
			bindingSet.Bind(_productLinkLabel).For(view => view.Visibility).To(vm => vm.ProductLinkVisible).WithConversion("Visibility").OneWay();
			bindingSet.Bind(_productLinkLabel).For(view => view.Text).To(vm => vm.ProductLinkCommand.Label).OneWay();
			bindingSet.Bind(_productLinkLabel).For("Click").To(vm => vm.ProductLinkCommand).OneWay();
			bindingSet.Bind(_demoLoginButton).For(view => view.Text).To(vm => vm.DemoLoginCommand.Label).OneWay();
			bindingSet.Bind(_demoLoginButton).For("Click").To(vm => vm.DemoLoginCommand).OneWay();
			bindingSet.Bind(_demoLoginButton).For(view => view.Visibility).To(vm => vm.DemoLoginVisible).WithConversion("Visibility").OneWay();
			bindingSet.Apply();
		}

        private void UpdateLoginButtons()
        {
            // Same lazy lookup as the other login views: found and given 24-unit spacing once. If
            // it is missing, the update does nothing until a later call finds it.
            if (_buttonsStackPanel == null)
            {
                _buttonsStackPanel = FindViewById<StackPanelControl>(Resource.Id.buttonsStackPanel);
                if (_buttonsStackPanel != null)
                {
                    _buttonsStackPanel.ItemSpacing = 24f;
                }
            }

            _buttonsStackPanel?.SetViews(CreateLoginButtonViews());
        }

        private IEnumerable<Button> CreateLoginButtonViews()
        {
            // Inflation runs only when SetViews enumerates this iterator; a null command list
            // yields no buttons.
            if (LoginCommands == null)
            {
                yield break;
            }

            foreach (var command in LoginCommands)
            {
                // The cast needs Login_Button's root to be a LoginLabeledCommandButtonView; any
                // other root throws.
                var result = (LoginLabeledCommandButtonView)_layoutInflater.Inflate(Resource.Layout.Login_Button, null);
                result?.SetupBindings(command);
                yield return result;
            }
        }

		/// <summary>
		/// Gives press feedback by alpha: hover enter 0.75, down 0.5, up and hover exit back to 1;
		/// other actions leave alpha as it is.
		/// </summary>
		private void OnCustomServerButtonTouch(object sender, View.TouchEventArgs e)
		{
			var args = e.Event;
			if (args == null)
			{
				// Left unhandled so normal touch processing continues.
				e.Handled = false;
				return;
			}

			switch (e.Event.Action)
			{
				case MotionEventActions.HoverEnter:
                    _customServerText.Alpha = 0.75f;
					break;

				case MotionEventActions.HoverExit:
                    _customServerText.Alpha = 1f;
					break;

				case MotionEventActions.Down:
                    _customServerText.Alpha = 0.5f;
					break;

				case MotionEventActions.Up:
                    _customServerText.Alpha = 1f;
					break;
			}

			// Never consumes the event, so the label's Click binding still fires after the alpha
			// change.
			e.Handled = false;
		}

		protected override void OnAttachedToWindow()
		{
			base.OnAttachedToWindow();
		    // Attachment can come before SetBindings, so the label is looked up here if it is not
		    // set yet.
		    if (_customServerText == null)
		    {
				_customServerText = FindViewById<TextView>(Resource.Id.customServerLabel);
            }
		    // Subscribed on attach and removed on detach, so repeated attach and detach cycles
		    // never stack handlers.
		    _customServerText.Touch += OnCustomServerButtonTouch;
		}

		protected override void OnDetachedFromWindow()
		{
			base.OnDetachedFromWindow();
			// Relies on OnAttachedToWindow having set _customServerText.
			_customServerText.Touch -= OnCustomServerButtonTouch;
		}
	}
}
