/*
 * Shows the security step of login. Title, request and hint labels and an optional no-security
 * button are bound to the view model. The view's own Commands property is also a binding target,
 * and each assignment rebuilds the stack panel with one inflated button per labeled command. The
 * panel is looked up lazily on the first update and reused afterwards.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Login.Views;
using DorvaLin.Android.Core.Views.Controls.Panel;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.CrossApp.Core.Login.Fragments;

namespace DorvaLin.Android.Core.Login.Fragments
{
    [Register("dorvaLin.android.core.login.fragments.LoginSecurityFragmentView")]
    public class LoginSecurityFragmentView : LoginFragmentViewBase
    {
	    private TextView _title;
	    private TextView _requestLabel;
        private StackPanelControl _buttonsStackPanel;
        private Button _noSecurityButton;
	    private TextView _hintLabel;
	    /// <summary>
	    /// Kept from the constructor's context so button layouts can be inflated whenever the
	    /// command list changes.
	    /// </summary>
	    private readonly LayoutInflater _layoutInflater;

        private IEnumerable<LabeledCommand> _commands;
	    public IEnumerable<LabeledCommand> Commands
	    {
		    get => _commands;
		    // Every assignment rebuilds the buttons. A null list passes an empty sequence to the
		    // panel.
		    set
		    {
			    _commands = value;
			    UpdateButtons();
		    }
	    }

		public LoginSecurityFragmentView(Context context, IAttributeSet attrs) : base(context, attrs)
	    {
		    _layoutInflater = LayoutInflater.From(context);
        }

	    public override void SetBindings(LoginFragmentViewModel viewModel)
	    {
			_title = FindViewById<TextView>(Resource.Id.title);
			_requestLabel = FindViewById<TextView>(Resource.Id.requestText);
		    _hintLabel = FindViewById<TextView>(Resource.Id.hintText);
			_noSecurityButton = FindViewById<Button>(Resource.Id.noSecurityButton);

            BindingContext = new MvxBindingContext(viewModel);
            var bindingSet = this.CreateBindingSet<LoginSecurityFragmentView, LoginSecurityFragmentViewModel>();

            bindingSet.Bind(_title).For(view => view.Text).To(vm => vm.Title).OneWay();
            bindingSet.Bind(_requestLabel).For(view => view.Text).To(vm => vm.RequestLabel).OneWay();
            // Binding to the view itself routes the view model's command list through the Commands
            // setter.
            bindingSet.Bind(this).For(view => view.Commands).To(vm => vm.Commands).OneWay();
		    bindingSet.Bind(_hintLabel).For(view => view.Text).To(vm => vm.HintLabel).OneWay();
		    bindingSet.Bind(_noSecurityButton).For(view => view.Visibility).To(vm => vm.NoSecuritySupported).OneWay().WithConversion("Visibility");
		    bindingSet.Bind(_noSecurityButton).For(view => view.Text).To(vm => vm.NoSecurityCommand.Label).OneWay();
		    bindingSet.Bind(_noSecurityButton).For("Click").To(vm => vm.NoSecurityCommand).OneWay();
		    bindingSet.Apply();
        }

	    private void UpdateButtons()
	    {
		    // Looked up on the first update and cached with its spacing set once. If the panel is
		    // not found, nothing is shown and the lookup is retried on the next update.
		    if (_buttonsStackPanel == null)
		    {
				_buttonsStackPanel = FindViewById<StackPanelControl>(Resource.Id.buttonsStackPanel);
			    if (_buttonsStackPanel != null)
			    {
				    _buttonsStackPanel.ItemSpacing = 24f;
                }
            }

		    _buttonsStackPanel?.SetViews(CreateButtonViews());
        }

        private IEnumerable<Button> CreateButtonViews()
	    {
		    // The iterator runs only when SetViews enumerates it, so inflation happens there; null
		    // commands yield nothing.
		    if (Commands == null)
		    {
			    yield break;
		    }

		    foreach (var command in Commands)
		    {
			    // Inflated without a parent. The cast requires the Login_Button layout's root to
			    // be a LoginLabeledCommandButtonView, or it throws InvalidCastException.
			    var result = (LoginLabeledCommandButtonView)_layoutInflater.Inflate(Resource.Layout.Login_Button, null);
			    result?.SetupBindings(command);
			    yield return result;
		    }
        }
    }
}
