/*
 * Base for bindings that run a bound ICommand, with a null parameter, when a view gains or loses
 * focus; subclasses choose which focus state triggers it through FocusStateToExecuteCommand.
 */
using System;
using System.Windows.Input;
using Android.Views;
using Cirrious.MvvmCross.Binding;
using Cirrious.MvvmCross.Binding.Droid.Target;

namespace DorvaLin.Android.Core.Views.Bindable
{
    public abstract class FocusChangeTargetBindingBase : MvxAndroidTargetBinding
    {
        private ICommand _command;

        protected View View => (View) Target;

        public override Type TargetType => typeof(ICommand);

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        protected FocusChangeTargetBindingBase(object target) : base(target)
        {
            // View is a hard cast, so a target that is not a View throws here, and a null target
            // fails on the subscription.
            View.FocusChange += ViewOnFocusChange;
        }

        private void ViewOnFocusChange(object sender, View.FocusChangeEventArgs focusChangeEventArgs)
        {
            // HasFocus is true when focus was gained; the command runs only when it matches the
            // subclass's chosen state.
            if (_command != null && focusChangeEventArgs.HasFocus == FocusStateToExecuteCommand)
                _command.Execute(null);
        }

        protected override void SetValueImpl(object target, object value)
        {
            _command = value as ICommand;
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                var view = View;
                if (view != null)
                    view.FocusChange -= ViewOnFocusChange;
            }
            base.Dispose(isDisposing);
        }

        /// <summary>
        /// Read on every focus event, not cached.
        /// </summary>
        protected abstract bool FocusStateToExecuteCommand { get; }
    }
}
