/*
 * Event arguments carrying a touch MotionEvent together with a settable Handler delegate for a
 * receiver to supply.
 */
using Android.Views;
using System;

namespace DorvaLin.Android.Core.Util
{
    public class MotionEventArgs : EventArgs
    {
        public MotionEvent MotionEvent { get; }

        public Action<MotionEvent> Handler { get; set; }

        public MotionEventArgs(MotionEvent motionEvent)
        {
            MotionEvent = motionEvent;
        }
    }
}
