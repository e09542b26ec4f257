// Stand-in for the Android host API: the time picker widget (TimePicker with its change listener), java.lang.Boolean
// and InterruptedException, and the View touch listener interface.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Widget
{
    // Keeps the hour and minute it shows; setting either reports the new time to the listener, as the picker does.
    [Register("android/widget/TimePicker", DoNotGenerateAcw = true)]
    public class TimePicker : FrameLayout
    {
        int _hour;
        int _minute;
        IOnTimeChangedListener _listener;

        public TimePicker(Context context)
            : base(context)
        {
        }

        public TimePicker(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        /// <summary>
        /// This starts false in this stub, whereas Android starts from the device's 24-hour time
        /// setting.
        /// </summary>
        public bool Is24HourView { get; private set; }

        public void SetIs24HourView(Java.Lang.Boolean is24HourView)
        {
            Is24HourView = is24HourView != null && is24HourView.BooleanValue();
        }

        public void SetOnTimeChangedListener(IOnTimeChangedListener listener)
        {
            _listener = listener;
        }

        public int Hour
        {
            get => _hour;
            set
            {
                if (value < 0 || value > 23 || value == _hour)
                {
                    return;
                }
                _hour = value;
                _listener?.OnTimeChanged(this, _hour, _minute);
            }
        }

        public int Minute
        {
            get => _minute;
            set
            {
                if (value < 0 || value > 59 || value == _minute)
                {
                    return;
                }
                _minute = value;
                _listener?.OnTimeChanged(this, _hour, _minute);
            }
        }

        [Register("android/widget/TimePicker$OnTimeChangedListener", "", "Android.Widget.TimePicker/IOnTimeChangedListenerInvoker")]
        public interface IOnTimeChangedListener : IJavaObject
        {
            void OnTimeChanged(TimePicker view, int hourOfDay, int minute);
        }
    }
}

namespace Java.Lang
{
    [Register("java/lang/Boolean", DoNotGenerateAcw = true)]
    public sealed class Boolean : Object
    {
        readonly bool _value;

        public Boolean(bool value)
        {
            _value = value;
        }

        public static Boolean ValueOf(bool value) => new Boolean(value);

        public bool BooleanValue() => _value;
    }

    [Register("java/lang/InterruptedException", DoNotGenerateAcw = true)]
    public class InterruptedException : Exception
    {
        public InterruptedException()
            : base("interrupted")
        {
        }
    }
}

namespace Android.Views
{
    public partial class View
    {
        [Register("android/view/View$OnTouchListener", "", "Android.Views.View/IOnTouchListenerInvoker")]
        public interface IOnTouchListener : IJavaObject
        {
            bool OnTouch(View v, MotionEvent e);
        }
    }
}
