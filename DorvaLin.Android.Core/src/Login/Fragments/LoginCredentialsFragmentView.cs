/*
 * Binds the sign-in form for tenant, username and password to its view model and picks which input
 * gets focus first. SetBindings looks up the child views and sets the password-input options. It
 * then binds labels one way and entered text two way, so typing updates the view model's Tenant,
 * Username and Password. The login command is bound both to the button and to this view's
 * LoginCommand property, so pressing Go on the password keyboard runs the same command. Event
 * handlers are attached when the view enters the window and removed when it leaves, and they use
 * fields that only SetBindings assigns.
 */
using Android.Util;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using System;
using DorvaLin.Android.Core.Views.Controls.Standard;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.CrossApp.Core.Login.Fragments;

namespace DorvaLin.Android.Core.Login.Fragments
{
    [global::Android.Runtime.Register("dorvaLin.android.core.login.fragments.LoginCredentialsFragmentView")]
    public class LoginCredentialsFragmentView : LoginFragmentViewBase
    {
        private TextView _title;
        private TextView _serverTitle;
        private Views.LoginInputView _tenantInput;
        private Views.LoginInputView _usernameInput;
        private Views.LoginInputView _passwordInput;
        private CheckboxControl _passwordVisibilityCheckBox;
        private Button _loginButton;
        private TextView _backLabel;

        public LabeledCommand LoginCommand { get; set; }

        /// <summary>
        /// Recomputed on each read from the current input state rather than cached.
        /// </summary>
        public override global::Android.Views.View DefaultFocusedView => GetDefaultFocusedView();

        public LoginCredentialsFragmentView(global::Android.Content.Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// Binding paths are resolved against LoginCredentialsFragmentViewModel, so the view model
        /// passed in is expected to be of that type.
        /// </summary>
        public override void SetBindings(LoginFragmentViewModel viewModel)
        {
            _title = FindViewById<TextView>(Resource.Id.title);
            _serverTitle = FindViewById<TextView>(Resource.Id.serverTitle);

            _tenantInput = FindViewById<Views.LoginInputView>(Resource.Id.tenantInput);
            _usernameInput = FindViewById<Views.LoginInputView>(Resource.Id.usernameInput);
            _passwordInput = FindViewById<Views.LoginInputView>(Resource.Id.passwordInput);

            // Set in code rather than bound, so the password field always masks its input and
            // shows a Go action that ends entry.
            _passwordInput.IsPassword = true;
            _passwordInput.ImeOptions = global::Android.Views.InputMethods.ImeAction.Go;

            _passwordVisibilityCheckBox = FindViewById<CheckboxControl>(Resource.Id.passwordVisibilityCheckbox);

            _loginButton = FindViewById<Button>(Resource.Id.loginButton);

            _backLabel = FindViewById<TextView>(Resource.Id.backLabel);

            BindingContext = new MvxBindingContext(viewModel);
            var bindingSet = this.CreateBindingSet<LoginCredentialsFragmentView, LoginCredentialsFragmentViewModel>();

            bindingSet.Bind(_title).For(view => view.Text).To(vm => vm.Title).OneWay();
            bindingSet.Bind(_serverTitle).For(view => view.Text).To(vm => vm.Server).OneWay();

            bindingSet.Bind(_tenantInput).For(view => view.Hint).To(vm => vm.TenantInputLabel).OneWay();
            bindingSet.Bind(_tenantInput).For(view => view.Text).To(vm => vm.Tenant).TwoWay();
            // No mode is given, so the binding's default direction applies; while false the field
            // cannot be edited, which also keeps it out of default focus.
            bindingSet.Bind(_tenantInput).For(view => view.Editable).To(vm => vm.TenantEditable);

            bindingSet.Bind(_usernameInput).For(view => view.Hint).To(vm => vm.UsernameInputLabel).OneWay();
            bindingSet.Bind(_usernameInput).For(view => view.Text).To(vm => vm.Username).TwoWay();
            bindingSet.Bind(_usernameInput).For(view => view.Editable).To(vm => vm.UsernameEditable);

            bindingSet.Bind(_passwordInput).For(view => view.Hint).To(vm => vm.PasswordInputLabel).OneWay();
            bindingSet.Bind(_passwordInput).For(view => view.Text).To(vm => vm.Password).TwoWay();

            bindingSet.Bind(_passwordVisibilityCheckBox).For(view => view.Label).To(vm => vm.ShowPasswordLabel);

            bindingSet.Bind(_loginButton).For(view => view.Text).To(vm => vm.LoginCommand.Label).OneWay();
            bindingSet.Bind(_loginButton).For("Click").To(vm => vm.LoginCommand).OneWay();

            bindingSet.Bind(_backLabel).For(view => view.Text).To(vm => vm.BackCommand.Label).OneWay();
            bindingSet.Bind(_backLabel).For("Click").To(vm => vm.BackCommand).OneWay();

            // Copies the command onto this view so OnPasswordEntered can run it without reaching
            // into the view model.
            bindingSet.Bind(this).For(view => view.LoginCommand).To(vm => vm.LoginCommand).OneWay();

            bindingSet.Apply();
        }

        /// <summary>
        /// Returns the first of tenant, username and password that is both editable and empty, else
        /// null. Example: with tenant locked, username "bob" and password empty, the password input
        /// is returned; with all three filled, null is returned.
        /// </summary>
        private global::Android.Views.View GetDefaultFocusedView() => (_tenantInput != null && _tenantInput.Editable &&
                                                               string.IsNullOrEmpty(_tenantInput.Text)) ? _tenantInput :
                (_usernameInput != null && _usernameInput.Editable &&
                string.IsNullOrEmpty(_usernameInput.Text)) ? _usernameInput :
                (_passwordInput != null && _passwordInput.Editable &&
                string.IsNullOrEmpty(_passwordInput.Text)) ? _passwordInput : null;

        private void OnPasswordEntered(object sender, EventArgs e)
        {
            // Does nothing until the binding has supplied a command.
            LoginCommand?.Execute(null);
        }

        private void OnCheckedChanged(object sender, EventArgs e)
        {
            // Mirrors the checkbox state: checked reveals the password text, unchecked masks it
            // again.
            _passwordInput.PasswordVisible = _passwordVisibilityCheckBox.Checked;
        }

        #region events

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();

            // Needs SetBindings to have run first, since these fields are null before it; the
            // matching removal on detach keeps handlers from stacking when the view is reattached.
            _passwordVisibilityCheckBox.CheckedStateChanged += OnCheckedChanged;
            _passwordInput.Finished += OnPasswordEntered;
        }

        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();

            _passwordVisibilityCheckBox.CheckedStateChanged -= OnCheckedChanged;
            _passwordInput.Finished -= OnPasswordEntered;
        }

        #endregion
    }
}
