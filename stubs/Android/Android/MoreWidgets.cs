// Stand-in for the Android host API: android.widget Switch, CheckedTextView and NumberPicker; a picker keeps its
// value inside its range and tells its listeners when the value changes.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Widget
{
    [Register("android/widget/Switch", DoNotGenerateAcw = true)]
    public class Switch : CompoundButton
    {
        public Switch(Context context)
            : base(context)
        {
        }

        public Switch(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public Switch(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        public Switch(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        protected Switch(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }
    }

    [Register("android/widget/CheckedTextView", DoNotGenerateAcw = true)]
    public class CheckedTextView : TextView
    {
        public CheckedTextView(Context context)
            : base(context)
        {
        }

        public CheckedTextView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }
    }

    [Register("android/widget/NumberPicker", DoNotGenerateAcw = true)]
    public class NumberPicker : LinearLayout
    {
        int _value;
        int _minValue;
        int _maxValue;

        public NumberPicker(Context context)
            : base(context)
        {
        }

        public NumberPicker(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public event EventHandler<ValueChangeEventArgs> ValueChanged;

        public int MinValue
        {
            get { return _minValue; }
            set
            {
                // A negative minimum is accepted here, whereas Android throws
                // IllegalArgumentException for it.
                _minValue = value;
                _maxValue = Math.Max(_maxValue, value);
                _value = Math.Clamp(_value, _minValue, _maxValue);
            }
        }

        public int MaxValue
        {
            get { return _maxValue; }
            set
            {
                // A negative maximum is accepted here, whereas Android throws
                // IllegalArgumentException for it.
                _maxValue = value;
                _minValue = Math.Min(_minValue, value);
                _value = Math.Clamp(_value, _minValue, _maxValue);
            }
        }

        // Set from code: kept in range, without telling the listeners (as on Android, only the user's change does).
        public int Value
        {
            get { return _value; }
            set { _value = Math.Clamp(value, _minValue, _maxValue); }
        }

        // The user picks a value.
        public void Pick(int value)
        {
            int old = _value;
            Value = value;
            if (old != _value)
            {
                ValueChanged?.Invoke(this, new ValueChangeEventArgs(old, _value));
            }
        }

        public class ValueChangeEventArgs : EventArgs
        {
            public ValueChangeEventArgs(int oldVal, int newVal)
            {
                OldVal = oldVal;
                NewVal = newVal;
            }

            public int OldVal { get; }

            public int NewVal { get; }
        }
    }
}
