/*
 * A focus binding that runs its command when the view loses focus, by returning false as the state
 * to act on.
 */
using Cirrious.MvvmCross.Binding.Droid.Target;

namespace DorvaLin.Android.Core.Views.Bindable
{
    public class FocusLostTargetBinding : FocusChangeTargetBindingBase
    {
        public FocusLostTargetBinding(object target) : base(target)
        {
        }

        protected override bool FocusStateToExecuteCommand => false;
    }
}
