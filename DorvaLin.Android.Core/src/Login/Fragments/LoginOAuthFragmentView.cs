/*
 * Shows the OAuth sign-in step: a title and a message block whose title and text come one way from
 * the view model.
 */
using Android.Util;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Views.Controls.Text;
using DorvaLin.Core.DSL.Model.Widget.Definition.Internal;
using DorvaLin.CrossApp.Core.Login.Fragments;

namespace DorvaLin.Android.Core.Login.Fragments
{
    [global::Android.Runtime.Register("dorvaLin.android.core.login.fragments.LoginOAuthFragmentView")]
    public class LoginOAuthFragmentView : LoginFragmentViewBase
    {
        private TextView _title;
        private MessageControl _message;

        public LoginOAuthFragmentView(global::Android.Content.Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public override void SetBindings(LoginFragmentViewModel viewModel)
        {
            _title = FindViewById<TextView>(Resource.Id.title);
            _message = FindViewById<MessageControl>(Resource.Id.oauthMessage);
            // Set in code, not bound, so the message is always styled as an error whatever the
            // view model reports.
            _message.Level = MessageBlockLevel.Error;

            // Binding paths come from LoginOAuthFragmentViewModel; unlike the other steps, this
            // view has no commands, inputs or event handlers.
            BindingContext = new MvxBindingContext(viewModel);
            var bindingSet = this.CreateBindingSet<LoginOAuthFragmentView, LoginOAuthFragmentViewModel>();

            bindingSet.Bind(_title).For(view => view.Text).To(vm => vm.Title).OneWay();
            bindingSet.Bind(_message).For(view => view.Title).To(vm => vm.MessageTitle).OneWay();
            bindingSet.Bind(_message).For(view => view.Message).To(vm => vm.MessageText).OneWay();

            bindingSet.Apply();
        }
    }
}
