/*
 * Lets the item's icon respond to touch separately from the rest of the row. A touch that starts
 * on the icon is taken by this view and schedules a long click after the system long-press
 * timeout. Lifting on the icon within the tap timeout raises IconClick instead. Any lift or cancel
 * removes the pending long click, and touches elsewhere go to the base handling.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Bindable;
using Resource = DorvaLin.Android.Core.Resource;

namespace DorvaLin.Android.Core.Views.Custom
{
    [Register("dorvaLin.android.core.views.custom.TwoRowsListViewItem")]
    public class TwoRowsListViewItem : BindingOwnerListViewItem, IListViewItemWithInteractiveIcon
    {
        private ImageView _iconView;
        private Runnable _delayedLongTouchHandler;

        public event EventHandler IconClick;

        public TwoRowsListViewItem(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public override bool OnTouchEvent(MotionEvent motionEvent)
        {
            switch (motionEvent.ActionMasked)
            {
                case MotionEventActions.Down:
                    // Returning true claims the gesture, so the base class never sees a down that
                    // lands on the icon.
                    if (this.EventIsInside(GetIconView(), motionEvent))
                    {
                        RegisterDelayedLongTouchHandler();
                        return true;
                    }
                    break;

                case MotionEventActions.Up:
                    // A lift ends any pending long press, also one off the icon.
                    UnregisterDelayedLongTouchHandler();
                    if (this.EventIsInside(GetIconView(), motionEvent))
                    {
                        // A lift on the icon always returns true, even when it was too slow to
                        // count as a click.
                        HandlePointerUp(motionEvent);
                        return true;
                    }
                    break;

                case MotionEventActions.Cancel:
                    UnregisterDelayedLongTouchHandler();
                    break;
            }

            return base.OnTouchEvent(motionEvent);
        }

        private void RegisterDelayedLongTouchHandler()
        {
            // Removes any earlier pending callback so only one long click is ever scheduled.
            UnregisterDelayedLongTouchHandler();
            _delayedLongTouchHandler = new Runnable(HandlePointerLongTouch);
            PostDelayed(_delayedLongTouchHandler, ViewConfiguration.LongPressTimeout);
        }

        private void UnregisterDelayedLongTouchHandler()
        {
            if (_delayedLongTouchHandler == null)
            {
                return;
            }

            RemoveCallbacks(_delayedLongTouchHandler);
            _delayedLongTouchHandler = null;
        }

        private void HandlePointerLongTouch()
        {
            // Cleared first so a later Up or Cancel has nothing to remove.
            _delayedLongTouchHandler = null;
            PerformLongClick();
        }

        private void HandlePointerUp(MotionEvent motionEvent)
        {
            // Compares the gesture's duration with the tap timeout; e.g. with a 100 ms timeout, a
            // 150 ms press raises no IconClick.
            if (motionEvent.EventTime - motionEvent.DownTime <= ViewConfiguration.TapTimeout)
            {
                IconClick?.Invoke(this, EventArgs.Empty);
                Pressed = false;
            }
        }

        private ImageView GetIconView()
        {
            // Looked up on first use and cached.
            return _iconView ?? (_iconView = FindViewById<ImageView>(Resource.Id.itemIcon));
        }
    }
}
