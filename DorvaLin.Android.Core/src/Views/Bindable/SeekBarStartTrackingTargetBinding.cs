/*
 * Runs a bound ICommand, with a null parameter, when the user starts dragging a SeekBar's thumb,
 * through the StartTrackingTouch event hooked in the constructor and removed on dispose.
 */
using System;
using System.Windows.Input;
using Android.Widget;
using Cirrious.MvvmCross.Binding;
using Cirrious.MvvmCross.Binding.Droid.Target;

namespace DorvaLin.Android.Core.Views.Bindable
{
    public class SeekBarStartTrackingTargetBinding : MvxAndroidTargetBinding
    {
        private ICommand _command;

        /// <summary>
        /// A hard cast: a target that is not a SeekBar throws an invalid cast in the constructor.
        /// </summary>
        protected SeekBar SeekBar => (SeekBar) Target;

        public override Type TargetType => typeof(ICommand);

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        public SeekBarStartTrackingTargetBinding(object target) : base(target)
        {
            SeekBar.StartTrackingTouch += SeekBarOnStartTrackingTouch;
        }

        private void SeekBarOnStartTrackingTouch(object sender, SeekBar.StartTrackingTouchEventArgs eventArgs)
        {
            // Until a command is bound, or while the bound value is not an ICommand, touches do
            // nothing.
            _command?.Execute(null);
        }

        protected override void SetValueImpl(object target, object value)
        {
            _command = value as ICommand;
        }
        
        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                var seekBar = SeekBar;
                if (seekBar != null)
                    seekBar.StartTrackingTouch -= SeekBarOnStartTrackingTouch;
            }
            base.Dispose(isDisposing);
        }
    }
}
