/*
 * Binds the form for a custom server address, port and SSL switch to its view model, and gives
 * focus to the server field while it is empty. SetBindings looks up the children and sets keyboard
 * actions so entry moves from server to port. It binds labels one way and the server, port and SSL
 * values two way. The continue command drives the button and is also copied onto this view, where
 * finishing the server field runs it. That handler is attached on entering the window and removed
 * on leaving, and it needs SetBindings to have assigned the field.
 */
using Android.Util;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using System;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.CrossApp.Core.Login.Fragments;

namespace DorvaLin.Android.Core.Login.Fragments
{
    [global::Android.Runtime.Register("dorvaLin.android.core.login.fragments.LoginCustomServerFragmentView")]
    public class LoginCustomServerFragmentView : LoginFragmentViewBase
    {
        private TextView _title;
        private Views.LoginInputView _serverInput;
        private Button _continueButton;
        private TextView _backLabel;
        private Views.LoginInputView _portInput;
        private TextView _sslInputLabel;
        private AndroidX.AppCompat.Widget.SwitchCompat _sslInput;

        /// <summary>
        /// Only the server field is considered; if it is locked or already filled there is no
        /// default focus.
        /// </summary>
        public override global::Android.Views.View DefaultFocusedView => (_serverInput != null && _serverInput.Editable &&
                                                                  string.IsNullOrEmpty(_serverInput.Text)) ? _serverInput : null;

        public LabeledCommand ContinueLoginCommand { get; set; }

        public LoginCustomServerFragmentView(global::Android.Content.Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public override void SetBindings(LoginFragmentViewModel viewModel)
        {
            _title = FindViewById<TextView>(Resource.Id.title);

            _serverInput = FindViewById<Views.LoginInputView>(Resource.Id.serverInput);
            _serverInput.ImeOptions = global::Android.Views.InputMethods.ImeAction.Next;

            _portInput = FindViewById<Views.LoginInputView>(Resource.Id.portInput);
            _portInput.ImeOptions = global::Android.Views.InputMethods.ImeAction.Next;
            // Shows a numeric keyboard, but the value still travels to the view model's Port as
            // text through the two-way binding.
            _portInput.InputType = global::Android.Text.InputTypes.ClassNumber;

            _sslInputLabel = FindViewById<TextView>(Resource.Id.sslInputLabel);

            _sslInput = FindViewById<AndroidX.AppCompat.Widget.SwitchCompat>(Resource.Id.sslInput);
            _sslInput.ImeOptions = global::Android.Views.InputMethods.ImeAction.Done;

            _continueButton = FindViewById<Button>(Resource.Id.continueButton);
            _backLabel = FindViewById<TextView>(Resource.Id.backLabel);

            BindingContext = new MvxBindingContext(viewModel);
            var bindingSet = this.CreateBindingSet<LoginCustomServerFragmentView, LoginCustomServerFragmentViewModel>();

            bindingSet.Bind(_title).For(view => view.Text).To(vm => vm.Title).OneWay();

            bindingSet.Bind(_serverInput).For(view => view.Text).To(vm => vm.Server).TwoWay();
            bindingSet.Bind(_serverInput).For(view => view.Hint).To(vm => vm.ServerInputLabel).OneWay();

            bindingSet.Bind(_portInput).For(view => view.Text).To(vm => vm.Port).TwoWay();
            bindingSet.Bind(_portInput).For(view => view.Hint).To(vm => vm.PortInputLabel).OneWay();

            bindingSet.Bind(_sslInputLabel).For(view => view.Text).To(vm => vm.SslInputLabel).OneWay();
            // Two way, so toggling the switch updates Ssl, and a change to Ssl moves the switch.
            bindingSet.Bind(_sslInput).For(s => s.Checked).To(vm => vm.Ssl).TwoWay();

            bindingSet.Bind(_continueButton).For(view => view.Text).To(vm => vm.ContinueLoginCommand.Label).OneWay();
            bindingSet.Bind(_continueButton).For("Click").To(vm => vm.ContinueLoginCommand).OneWay();
            // Gives OnServerEntered the same command the button runs.
            bindingSet.Bind(this).For(view => view.ContinueLoginCommand).To(vm => vm.ContinueLoginCommand).OneWay();

            bindingSet.Bind(_backLabel).For(view => view.Text).To(vm => vm.BackCommand.Label).OneWay();
            bindingSet.Bind(_backLabel).For("Click").To(vm => vm.BackCommand).OneWay();

            bindingSet.Apply();
        }

        private void OnServerEntered(object sender, EventArgs e)
        {
            // Runs the continue action straight from the server field without waiting for the port
            // and SSL inputs; nothing happens before a command is bound.
            ContinueLoginCommand?.Execute(null);
        }

        #region events

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();

            _serverInput.Finished += OnServerEntered;
        }

        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();

            _serverInput.Finished -= OnServerEntered;
        }

        #endregion
    }
}
