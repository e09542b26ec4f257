/*
 * Decides whether a touch sequence is a tap: the pointer must go up within the long-press timeout
 * and never stray more than 16 points from where it went down. State is kept between calls, so
 * every event of the sequence must be passed to OnTouchEvent in order.
 */
using System;
using Android.Content;
using Android.Views;

namespace DorvaLin.Android.Core.Util
{
    public class TapDetector
    {
        private const int MAX_DISTANCE_PTS = 16;

        private bool _tracking;
        private float _pressedX;
        private float _pressedY;

        public bool OnTouchEvent(Context context, MotionEvent motionEvent)
        {
            // A down event starts tracking and never counts as a tap itself.
            if (motionEvent.ActionMasked == MotionEventActions.Down)
            {
                _tracking = true;
                _pressedX = motionEvent.GetX();
                _pressedY = motionEvent.GetY();
                return false;
            }

            if (_tracking)
            {
                var pressDuration = motionEvent.EventTime - motionEvent.DownTime;

                var distance = CalculatePointDistance(context, motionEvent.GetX(), motionEvent.GetY());

                // Any event past the long-press timeout (milliseconds since the down) or beyond
                // the distance cancels tracking until the next down.
                if (pressDuration > ViewConfiguration.LongPressTimeout || distance > MAX_DISTANCE_PTS)
                {
                    _tracking = false;
                    return false;
                }
            }

            // Only an up event that passed the checks above is a tap.
            if (_tracking && motionEvent.ActionMasked == MotionEventActions.Up)
            {
                _tracking = false;
                return true;
            }
            return false;
        }

        private float CalculatePointDistance(Context context, float currentX, float currentY)
        {
            // Euclidean distance in pixels, truncated to an int before conversion to points; a
            // move of 30 by 40 px is 50 px.
            var distance = Math.Sqrt(Math.Pow(currentX - _pressedX, 2) + Math.Pow(currentY - _pressedY, 2));

            return context.ConvertPixelsToPoints((int)distance);
        }
    }
}
