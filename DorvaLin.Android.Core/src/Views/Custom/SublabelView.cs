/*
 * Shows an icon next to one line of text, both inflated from a layout into this LinearLayout. Text
 * and text colour are set through this class, while IconView is exposed directly.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using DorvaLin.Android.Core.Util;

namespace DorvaLin.Android.Core.Views.Custom
{
    [Register("dorvaLin.android.core.views.custom.SublabelView")]
    public class SublabelView : LinearLayout
    {
        private TextView _textView;

        public ImageView IconView { get; private set; }
        public string Text
        {
            // Null when the layout holds no text view.
            get => _textView?.Text;
            set
            {
                // Skips assigning an equal string and does nothing without a text view; the
                // SetTextColor overloads below have no such null check.
                if (_textView == null || _textView.Text == value)
                {
                    return;
                }

                _textView.Text = value;
            }
        }

        public SublabelView(Context context) : base(context) { Init(); }
        public SublabelView(Context context, IAttributeSet attrs) : base(context, attrs) { Init(); }
        public SublabelView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { Init(); }

        private void Init()
        {
            Inflate(Context, Resource.Layout.Widget_Field_Sublabel, this);

            IconView = FindViewById<ImageView>(Resource.Id.SublabelIcon);
            _textView = FindViewById<TextView>(Resource.Id.SublabelText);
        }

        public void SetTextColor(DorvaLin.Core.Base.Resource.Color color)
        {
            // Converts the framework's own colour type through ColorExtensions.
            ColorExtensions.SetTextColor(_textView, color);
        }

        public void SetTextColor(ColorStateList colorStateList)
        {
            _textView.SetTextColor(colorStateList);
        }

        public void SetTextColor(Color color)
        {
            _textView.SetTextColor(color);
        }

        public void SetIcon(string iconName)
        {
            // Looks the drawable up by name through a Context helper and puts it on the icon view.
            IconView.SetImageDrawable(Context.GetDrawable(iconName));
        }
    }
}
