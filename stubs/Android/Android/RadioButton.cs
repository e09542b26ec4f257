// Stand-in for the Android host API: android.widget.RadioButton (the StringTreeSuggest list rows of 010); a click
// checks it, and only a caller unchecks it (as on the device).
using Android.Content;
using Android.Util;

namespace Android.Widget
{
    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context)
            : base(context)
        {
        }

        public RadioButton(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public override void Toggle()
        {
            if (!Checked)
            {
                base.Toggle();
            }
        }
    }
}
