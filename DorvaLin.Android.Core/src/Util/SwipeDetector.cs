/*
 * Recognizes horizontal swipes and flings and turns them into left or right ICommand executions.
 * Touch events passed to OnTouchEvent go to an internal GestureDetector, which calls back OnDown
 * and OnFling on this same object. IsSwipeGesture is a separate check a caller can use to tell
 * whether a movement so far is horizontal. Enabled only gates the fling callbacks.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using System;
using System.Windows.Input;

namespace DorvaLin.Android.Core.Util
{
    public sealed class SwipeDetector : GestureDetector.SimpleOnGestureListener
    {
        /// <summary>
        /// Compared against raw GetX/GetY differences, so the unit is pixels.
        /// </summary>
        private const float MIN_DISTANCE = 40f;

        private float _startXCoordinate;
        private float _startYCoordinate;

        private readonly GestureDetector _swipeDetector;
        private readonly ICommand _flingLeftCommand;
        private readonly ICommand _flingRightCommand;

        public bool Enabled { get; set; }

        public SwipeDetector(ICommand flingLeftCommand, ICommand flingRightCommand)
        {
            this._flingRightCommand = flingRightCommand;
            this._flingLeftCommand = flingLeftCommand;

            _swipeDetector = new GestureDetector(this);
            Enabled = true;
        }

        public bool IsSwipeGesture(MotionEvent ev)
        {
            // Down records the start point and each Move is compared against it; from (100, 100)
            // to (150, 120), 50 horizontal beats 20 vertical and exceeds 40, so it counts.
            switch (ev.Action)
            {
                case MotionEventActions.Down:
                    _startXCoordinate = ev.GetX();
                    _startYCoordinate = ev.GetY();
                    return false;
                case MotionEventActions.Move:
                    return IsRelevantMovementInXDirection(ev.GetX(), ev.GetY());
                default:
                    return false;
            }
        }

        private bool IsRelevantMovementInXDirection(float xPosition, float yPosition)
        {
            var diffX = Math.Abs(xPosition - _startXCoordinate);
            var diffY = Math.Abs(yPosition - _startYCoordinate);

            return diffX > diffY && diffX > MIN_DISTANCE;
        }

        public override bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
        {
            // Vertical-dominant flings are ignored and equal speeds count as horizontal. A
            // negative X velocity (moving left) runs the left command, otherwise the right one,
            // both with a null parameter.
            if (!Enabled || Math.Abs(velocityX) < Math.Abs(velocityY))
            {
                return false;
            }

            if (velocityX < 0)
            {
                _flingLeftCommand.Execute(null);
            }
            else
            {
                _flingRightCommand.Execute(null);
            }
            return true;
        }

        public override bool OnDown(MotionEvent e)
        {
            return true;
        }

        public bool OnTouchEvent(MotionEvent motionEvent)
        {
            _swipeDetector.OnTouchEvent(motionEvent);
            // Always reports the event as handled, whatever the detector decides.
            return true;
        }
    }
}
