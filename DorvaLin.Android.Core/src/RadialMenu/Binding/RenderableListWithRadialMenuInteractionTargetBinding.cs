/*
 * Turns touches on a ScrollableRecyclerView of renderable list items into item selection or
 * radial-menu commands. Every intercepted touch is fed to a gesture detector, whose listener calls
 * back into OnDown, OnTapped and OnLongPressed. On a down, the item's renderer is hit-tested at
 * the touch point. Landing on the radial-menu area sets _interceptMotionEvent, which makes the
 * binding offer itself as the event's Handler for the rest of the gesture. A tap on that area or a
 * long press anywhere on an item opens the radial menu, while a tap elsewhere runs
 * ItemSelectedCommand.
 */
using System;
using Android.Graphics;
using Android.Views;
using AndroidX.Core.View;
using Java.Lang;
using DorvaLin.Android.Core.Rendering.View.List;
using DorvaLin.Android.Core.RadialMenu.Parameter;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Rendering.Renderer;
using DorvaLin.Core.Framework.Widget.List;
using Cirrious.MvvmCross.Binding;
using Cirrious.MvvmCross.Binding.Droid.Target;
using Object = Java.Lang.Object;

namespace DorvaLin.Android.Core.RadialMenu.Binding
{
    public class RenderableListWithRadialMenuInteractionTargetBinding : MvxAndroidTargetBinding
    {
        /// <summary>
        /// Created only when the target is a View; when it is null, touches are ignored.
        /// </summary>
        private GestureDetectorCompat _gestureDetector;
        private RenderableListGestureListener _gestureListener;
        private MassDataListInteractionCommands _interactionCommands;
        /// <summary>
        /// Set on a down that hits the radial-menu area and reset on every new down; while it is
        /// set, OnItemTouched is offered as the intercepted event's Handler.
        /// </summary>
        private bool _interceptMotionEvent;

        private ScrollableRecyclerView ListView => Target as ScrollableRecyclerView;

        public override Type TargetType => typeof(MassDataListInteractionCommands);

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        public RenderableListWithRadialMenuInteractionTargetBinding(object target) : base(target)
        {
            if (Target is View view)
            {
                _gestureListener = new RenderableListGestureListener(OnDown, OnTapped, OnLongPressed);
                _gestureDetector = new GestureDetectorCompat(view.Context, _gestureListener);
            }

            Subscribe(ListView);
        }

        protected override void SetValueImpl(object target, object value)
        {
            // Both commands come from one MassDataListInteractionCommands value; any other value
            // clears them, and the null checks below then skip execution.
            _interactionCommands = value as MassDataListInteractionCommands;
        }

        private void Subscribe(ScrollableRecyclerView listView)
        {
            if (listView != null)
            {
                listView.ItemTouchIntercepted += OnItemTouchIntercepted;
            }
        }

        private void Unsubscribe(ScrollableRecyclerView listView)
        {
            if (listView != null)
            {
                listView.ItemTouchIntercepted -= OnItemTouchIntercepted;
            }
        }

        private void OnItemTouchIntercepted(object sender, MotionEventArgs eventArgs)
        {
            // The detector sees every intercepted event, so the gesture callbacks may change
            // _interceptMotionEvent before the check below.
            _gestureDetector?.OnTouchEvent(eventArgs.MotionEvent);

            // An existing Handler is kept, so a handler that already claimed the event is not
            // replaced.
            if (_interceptMotionEvent && eventArgs.Handler == null)
            {
                eventArgs.Handler = OnItemTouched;
            }
        }

        private void OnItemTouched(MotionEvent motionEvent)
        {
            // The first event delivered while the flag is set only clears the flag; events after
            // it are passed to the detector.
            if (_interceptMotionEvent)
            {
                _interceptMotionEvent = false;
                return;
            }

            _gestureDetector?.OnTouchEvent(motionEvent);
        }

        private void OnDown(MotionEvent motionEvent)
        {
            // Cleared first so that an interception from a previous gesture never carries into a
            // new one.
            _interceptMotionEvent = false;

            if (!TryFindViews(motionEvent, out var listView, out var listItemView))
            {
                return;
            }

            var eventScreenLocation = GetEventScreenLocation(motionEvent, listView);
            var radialMenuAreaHit = IsEventOnRadialMenuArea(listView, listItemView, eventScreenLocation);
            if (radialMenuAreaHit)
            {
                _interceptMotionEvent = true;
            }
        }

        private void OnTapped(MotionEvent motionEvent)
        {
            if (!TryFindViews(motionEvent, out var listView, out var listItemView))
            {
                return;
            }

            var eventScreenLocation = GetEventScreenLocation(motionEvent, listView);
            var radialMenuAreaHit = IsEventOnRadialMenuArea(listView, listItemView, eventScreenLocation);
            if (radialMenuAreaHit)
            {
                // The tap's window position becomes the menu center via ToCrossPoint;
                // gestureFinished is true because the tap is complete.
                ShowRadialMenu(listItemView, eventScreenLocation.ToCrossPoint(listView.Context), true);
            }
            else
            {
                ExecuteItemSelected(listItemView);
            }
        }

        private void OnLongPressed(MotionEvent motionEvent)
        {
            if (!TryFindViews(motionEvent, out var listView, out var listItemView))
            {
                return;
            }

            var eventScreenLocation = GetEventScreenLocation(motionEvent, listView);
            // A long press opens the menu wherever the item was touched, without a hit test. It
            // passes gestureFinished false because the press is still held.
            ShowRadialMenu(listItemView, eventScreenLocation.ToCrossPoint(listView.Context), false);
        }

        /// <summary>
        /// Fails when the target is not a ScrollableRecyclerView or no list item view lies under
        /// the touch.
        /// </summary>
        private bool TryFindViews(MotionEvent motionEvent, out ScrollableRecyclerView listView, out RenderableListItemView listItemView)
        {
            listView = ListView;
            listItemView = null;

            if (listView == null)
            {
                return false;
            }

            listItemView = FindListItemView(listView, motionEvent);
            return listItemView != null;
        }

        private RenderableListItemView FindListItemView(ScrollableRecyclerView listView, MotionEvent motionEvent)
        {
            var childView = listView.FindChildViewUnder(motionEvent.GetX(), motionEvent.GetY());
            if (childView == null)
            {
                return null;
            }

            // A child under the touch that is not a RenderableListItemView counts as no item.
            return listView.FindContainingItemView(childView) as RenderableListItemView;
        }

        private void ExecuteItemSelected(RenderableListItemView listItemView)
        {
            // Items without a DataContext are not selected.
            if (listItemView?.DataContext != null)
            {
                _interactionCommands?.ItemSelectedCommand?.Execute(listItemView.DataContext);
            }
        }

        private void ShowRadialMenu(RenderableListItemView listItemView, CrossPoint centerPoint, bool gestureFinished)
        {
            // Clears the item's pressed state before the menu opens.
            listItemView.Pressed = false;
            var parameter = new OpenRadialMenuForItemOnViewParameter(centerPoint, listItemView.DataContext, gestureFinished);
            _interactionCommands?.OpenRadialMenuCommand?.Execute(parameter);
        }

        /// <summary>
        /// Adds the list's window position to the event's list-relative coordinates. Example: a
        /// touch at (30, 50) in a list placed at (0, 200) gives (30, 250).
        /// </summary>
        private Point GetEventScreenLocation(MotionEvent motionEvent, ScrollableRecyclerView listView)
        {
            var listLocationInWindow = GetLocationInWindow(listView);
            return new Point((int)motionEvent.GetX() + listLocationInWindow[0], (int)motionEvent.GetY() + listLocationInWindow[1]);
        }

        private bool IsEventOnRadialMenuArea(ScrollableRecyclerView listView, RenderableListItemView listItemView, Point eventScreenLocation)
        {
            // An item whose renderer cannot hit-test never has a radial-menu area.
            if (!(listItemView.Renderer is IHitTestingRenderer hitTestingRenderer))
            {
                return false;
            }

            var listItemViewLocationInWindow = GetLocationInWindow(listItemView);
            // Continuing the example, an item at window position (0, 220) gives (30, 30) pixels,
            // which are converted to points before the hit test.
            var relativeLocation = new CrossPoint(listView.Context.ConvertPixelsToPoints(eventScreenLocation.X - listItemViewLocationInWindow[0]),
                listView.Context.ConvertPixelsToPoints(eventScreenLocation.Y - listItemViewLocationInWindow[1]));
            var hitTestResult = hitTestingRenderer.HitTest(relativeLocation);

            // Only a custom area whose id is the list radial-menu id counts as a hit.
            return hitTestResult.AreaType == RendererAreaType.CustomArea && hitTestResult.AreaId == RendererCustomAreaIds.ListRadialMenu;
        }

        private int[] GetLocationInWindow(View view)
        {
            var listLocationInWindow = new int[2];
            view.GetLocationInWindow(listLocationInWindow);
            return listLocationInWindow;
        }

        /// <summary>
        /// Unsubscribes first, so no intercepted event reaches a disposed detector.
        /// </summary>
        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                Unsubscribe(ListView);

                _gestureDetector?.Dispose();
                _gestureDetector = null;
                _gestureListener?.Dispose();
                _gestureListener = null;
            }

            base.Dispose(isDisposing);
        }

        /// <summary>
        /// Adapts GestureDetector's listener interface to three actions; fling, scroll and
        /// show-press are ignored. The boolean results have no effect here because the binding
        /// discards the return value of OnTouchEvent.
        /// </summary>
        private class RenderableListGestureListener : Object, GestureDetector.IOnGestureListener
        {
            private Action<MotionEvent> _downAction;
            private Action<MotionEvent> _tapAction;
            private Action<MotionEvent> _longPressAction;

            public RenderableListGestureListener(Action<MotionEvent> downAction, Action<MotionEvent> tapAction, Action<MotionEvent> longPressAction)
            {
                _downAction = downAction;
                _tapAction = tapAction;
                _longPressAction = longPressAction;
            }

            public bool OnDown(MotionEvent motionEvent)
            {
                _downAction(motionEvent);
                return false;
            }

            public bool OnFling(MotionEvent motionEvent1, MotionEvent motionEvent2, float velocityX, float velocityY)
            {
                return false;
            }

            public void OnLongPress(MotionEvent motionEvent)
            {
                _longPressAction(motionEvent);
            }

            public bool OnScroll(MotionEvent motionEvent1, MotionEvent motionEvent2, float distanceX, float distanceY)
            {
                return false;
            }

            public void OnShowPress(MotionEvent motionEvent)
            {
            }

            public bool OnSingleTapUp(MotionEvent motionEvent)
            {
                _tapAction(motionEvent);
                return false;
            }

            /// <summary>
            /// Dropping the actions releases the listener's references to the binding's methods.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    _downAction = null;
                    _tapAction = null;
                    _longPressAction = null;
                }

                base.Dispose(disposing);
            }
        }
    }
}
