/*
 * MvvmCross target binding that lets a list view open a radial menu through a bound command. It
 * subscribes to the list's item long-click and item icon-click events when created and
 * unsubscribes when disposed. Both events execute the command with the item's DataContext.
 */
using System;
using System.Windows.Input;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Android.Core.RadialMenu.Parameter;
using Cirrious.MvvmCross.Binding;
using Cirrious.MvvmCross.Binding.Droid.Target;
using DorvaLin.Core.Framework.Common.Geometry;

namespace DorvaLin.Android.Core.RadialMenu.Binding
{
    public class RadialMenuOnListTargetBinding : MvxAndroidTargetBinding
    {
        private ICommand _openRadialMenuCommand;

        /// <summary>
        /// Null when the target is not an IListViewBase; in that case no events are subscribed and
        /// the binding does nothing.
        /// </summary>
        private IListViewBase ListView => Target as IListViewBase;

        public override Type TargetType => typeof(ICommand);

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        public RadialMenuOnListTargetBinding(object target) : base(target)
        {
            Subscribe(ListView);
        }

        protected override void SetValueImpl(object target, object value)
        {
            // A value that is not an ICommand clears the command, so later clicks do nothing.
            _openRadialMenuCommand = value as ICommand;
        }

        private void Subscribe(IListViewBase listView)
        {
            if (listView != null)
            {
                listView.ListItemLongClick += OnListItemLongClick;
                listView.ListItemIconClick += OnListItemIconClick;
            }
        }

        private void Unsubscribe(IListViewBase listView)
        {
            if (listView != null)
            {
                listView.ListItemLongClick -= OnListItemLongClick;
                listView.ListItemIconClick -= OnListItemIconClick;
            }
        }

        private void OnListItemLongClick(IListViewBase listView, BindingOwnerListViewItem listViewItem)
        {
            ShowRadialMenu(listViewItem, false);
        }

        private void OnListItemIconClick(IListViewBase listView, BindingOwnerListViewItem listViewItem)
        {
            ShowRadialMenu(listViewItem, true);
        }

        /// <summary>
        /// gestureFinished is true for an icon click and false for a long click. The item's pressed
        /// state is cleared before the command runs, and the menu center passed here is always the
        /// origin point.
        /// </summary>
        private void ShowRadialMenu(BindingOwnerListViewItem listViewItem, bool gestureFinished)
        {
            listViewItem.Pressed = false;
            var parameter = new OpenRadialMenuForItemOnViewParameter(CrossPoint.Origin, listViewItem.DataContext, gestureFinished);
            _openRadialMenuCommand?.Execute(parameter);
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                Unsubscribe(ListView);
            }

            base.Dispose(isDisposing);
        }
    }
}
