// Stand-in for the Android host API, written from its callers (CalendarCanvas, the radial menu's gesture listener): the
// long press of GestureDetector's listeners and the double tap and confirmed single tap of its
// SimpleOnGestureListener. A second tap within the double-tap timeout of the first
// is a double tap (told with the first tap's down); a tap with no second one is confirmed when the timeout passes
// (on the main looper); a touch held still for the long-press timeout before its up is a long press.
using Android.OS;

namespace Android.Views
{
    public partial class GestureDetector
    {
        const int DoubleTapTimeout = 300;
        const int LongPressTimeout = 500;

        MotionEvent _firstTapDown;
        long _firstTapUpTime;
        bool _doubleTapping;
        int _taps;

        void DownForDoubleTap(MotionEvent e)
        {
            _doubleTapping = false;
            if (_firstTapDown != null && e.EventTime - _firstTapUpTime <= DoubleTapTimeout && _listener is SimpleOnGestureListener listener)
            {
                var first = _firstTapDown;
                _firstTapDown = null;
                _taps++;
                _doubleTapping = true;
                listener.OnDoubleTap(first);
            }
        }

        // True when the tap ending with up was the second of a double tap or a long press.
        bool TapHandled(MotionEvent down, MotionEvent up)
        {
            if (up.EventTime - down.DownTime >= LongPressTimeout && !_doubleTapping)
            {
                _listener.OnLongPress(down);
                return true;
            }
            if (!(_listener is SimpleOnGestureListener listener))
            {
                return false;
            }
            if (_doubleTapping)
            {
                _doubleTapping = false;
                return true;
            }
            _firstTapDown = down;
            _firstTapUpTime = up.EventTime;
            int tap = ++_taps;
            new Handler(Looper.MainLooper).PostDelayed(() =>
            {
                if (tap == _taps && _firstTapDown == down)
                {
                    _firstTapDown = null;
                    listener.OnSingleTapConfirmed(down);
                }
            }, DoubleTapTimeout);
            return false;
        }

        public partial class SimpleOnGestureListener
        {
            public virtual bool OnDoubleTap(MotionEvent e) => false;

            public virtual bool OnSingleTapConfirmed(MotionEvent e) => false;

            public virtual void OnLongPress(MotionEvent e)
            {
            }
        }
    }
}
