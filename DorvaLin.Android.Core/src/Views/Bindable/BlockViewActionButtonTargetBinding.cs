/*
 * Pushes an action button view model onto a BlockView. Each new value sets the view's command,
 * icon and visibility at once, and a PropertyChanged subscription then copies single properties as
 * they change. Only one view model is listened to at a time: the previous one is unsubscribed
 * before the new one is taken, and disposal drops the last subscription.
 */
using System;
using System.ComponentModel;
using Cirrious.MvvmCross.Binding;
using Cirrious.MvvmCross.Binding.Droid.Target;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.Action;
using DorvaLin.Core.Framework.Common.Imaging;

namespace DorvaLin.Android.Core.Views.Bindable
{
    public class BlockViewActionButtonTargetBinding : MvxAndroidTargetBinding
    {
        private IActionButtonViewModel _actionButtonViewModel;

        public override Type TargetType => typeof (IActionButtonViewModel);

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        public BlockViewActionButtonTargetBinding(object target) : base(target)
        {
        }

        protected override void SetValueImpl(object target, object value)
        {
            var blockView = target as BlockView;
            if (blockView == null)
                return;

            // Unhooking the old view model first stops it from writing into this view after it has
            // been replaced.
            if (_actionButtonViewModel != null)
                _actionButtonViewModel.PropertyChanged -= OnActionButtonPropertyChanged;

            _actionButtonViewModel = value as IActionButtonViewModel;

            if (_actionButtonViewModel != null)
                _actionButtonViewModel.PropertyChanged += OnActionButtonPropertyChanged;


            // Runs even when the value is null or not an IActionButtonViewModel, which resets the
            // view to no command, an empty icon and a hidden button.
            SetActionButton(blockView, _actionButtonViewModel);
        }

        private void OnActionButtonPropertyChanged(object sender, PropertyChangedEventArgs eventArgs)
        {
            var blockView = Target as BlockView;
            if (blockView == null)
                return;

            // Property names are matched ignoring case, so "icon" and "Icon" both update the icon;
            // any other property name is ignored.
            if (string.Equals(eventArgs.PropertyName, "Command", StringComparison.OrdinalIgnoreCase))
            {
                blockView.ActionCommand = _actionButtonViewModel.Command;
            }
            else if (string.Equals(eventArgs.PropertyName, "Icon", StringComparison.OrdinalIgnoreCase))
            {
                blockView.ActionIcon = _actionButtonViewModel.Icon;
            }
            else if (string.Equals(eventArgs.PropertyName, "Visible", StringComparison.OrdinalIgnoreCase))
            {
                blockView.ActionVisible = _actionButtonViewModel.Visible;
            }
        }

        private void SetActionButton(BlockView blockView, IActionButtonViewModel actionButtonViewModel)
        {
            if (blockView == null)
                return;

            // The null case clears the button instead of leaving the previous model's values on
            // screen.
            if (actionButtonViewModel == null)
            {
                blockView.ActionCommand = null;
                blockView.ActionIcon = CrossImage.Empty;
                blockView.ActionVisible = false;
            }
            else
            {
                blockView.ActionCommand = actionButtonViewModel.Command;
                blockView.ActionIcon = actionButtonViewModel.Icon;
                blockView.ActionVisible = actionButtonViewModel.Visible;
            }
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                if (_actionButtonViewModel != null)
                    _actionButtonViewModel.PropertyChanged -= OnActionButtonPropertyChanged;

                _actionButtonViewModel = null;
            }

            base.Dispose(isDisposing);
        }
    }
}
