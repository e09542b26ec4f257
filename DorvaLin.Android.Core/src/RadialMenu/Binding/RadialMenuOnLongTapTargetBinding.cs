/*
 * Opens a radial menu from a long click on an Android view by executing the bound command with the
 * view itself, the origin point and gestureFinished false. The handler is attached when the
 * binding is created and detached on dispose.
 */
using System;
using System.Windows.Input;
using Android.Views;
using DorvaLin.Android.Core.RadialMenu.Parameter;
using DorvaLin.Core.Framework.Common.Geometry;
using Cirrious.MvvmCross.Binding;
using Cirrious.MvvmCross.Binding.Droid.Target;

namespace DorvaLin.Android.Core.RadialMenu.Binding
{
    public class RadialMenuOnLongTapTargetBinding : MvxAndroidTargetBinding
    {
        private ICommand _openRadialMenuCommand;

        /// <summary>
        /// Null when the target is not a View; then no handler is attached.
        /// </summary>
        private View View => Target as View;

        public override Type TargetType => typeof(ICommand);

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        public RadialMenuOnLongTapTargetBinding(object target) : base(target)
        {
            Subscribe(View);
        }

        protected override void SetValueImpl(object target, object value)
        {
            _openRadialMenuCommand = value as ICommand;
        }

        private void Subscribe(View view)
        {
            if (view != null)
            {
                view.LongClickable = true;
                view.LongClick += ViewOnLongClick;
            }
        }

        private void Unsubscribe(View view)
        {
            if (view != null)
            {
                view.LongClick -= ViewOnLongClick;
            }
        }

        private void ViewOnLongClick(object sender, View.LongClickEventArgs eventArgs)
        {
            var view = View;
            // When the target is no longer a View, the long click is left unhandled.
            if (view == null)
            {
                return;
            }

            var parameter = new OpenRadialMenuOnViewParameter(CrossPoint.Origin, view, false);
            _openRadialMenuCommand?.Execute(parameter);
            // Marks the long click as consumed even when no command is bound.
            eventArgs.Handled = true;
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                Unsubscribe(View);
            }

            base.Dispose(isDisposing);
        }
    }
}
