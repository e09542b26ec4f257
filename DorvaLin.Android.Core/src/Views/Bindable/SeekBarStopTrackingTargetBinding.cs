/*
 * Binds a command to a SeekBar's thumb release. The handler subscribed in the constructor waits
 * 200 ms after tracking stops, then executes the bound command with a null parameter. Dispose
 * removes the handler.
 */
using System;
using System.Windows.Input;
using Android.Widget;
using VelreRa.Extensions;
using Cirrious.MvvmCross.Binding;
using Cirrious.MvvmCross.Binding.Droid.Target;

namespace DorvaLin.Android.Core.Views.Bindable
{
    public class SeekBarStopTrackingTargetBinding : MvxAndroidTargetBinding
    {
        private ICommand _command;

        protected SeekBar SeekBar => (SeekBar) Target;

        public override Type TargetType => typeof(ICommand);

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        public SeekBarStopTrackingTargetBinding(object target)
            : base(target)
        {
            SeekBar.StopTrackingTouch += SeekBarOnStopTrackingTouch;
        }

        private void SeekBarOnStopTrackingTouch(object sender, SeekBar.StopTrackingTouchEventArgs eventArgs)
        {
            // The returned task is not awaited, so the touch handler returns at once.
            ExecuteCommand().Forget();
        }

        private async System.Threading.Tasks.Task ExecuteCommand()
        {
            await System.Threading.Tasks.Task.Delay(200);
            // The command is read after the delay, so a binding update made during the wait takes
            // effect. A null command does nothing.
            _command?.Execute(null);
        }

        protected override void SetValueImpl(object target, object value)
        {
            // A value that is not an ICommand clears the command.
            _command = value as ICommand;
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                if (SeekBar != null)
                {
                    SeekBar.StopTrackingTouch -= SeekBarOnStopTrackingTouch;
                }
            }

            base.Dispose(isDisposing);
        }
    }
}
