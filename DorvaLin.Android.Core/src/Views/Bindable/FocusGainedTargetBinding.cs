/*
 * A focus binding that runs its command when the view gains focus, by returning true as the state
 * to act on.
 */
using Cirrious.MvvmCross.Binding.Droid.Target;

namespace DorvaLin.Android.Core.Views.Bindable
{
    public class FocusGainedTargetBinding : FocusChangeTargetBindingBase
    {
        public FocusGainedTargetBinding(object target) : base(target)
        {
        }

        protected override bool FocusStateToExecuteCommand => true;
    }
}
