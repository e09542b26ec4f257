/*
 * Stacks a caption text view above a TextBlockControl, both inflated from a layout, and exposes
 * their texts and the value's multiline setting through the cross-platform interface. Every
 * accessor copes with a missing child view: getters fall back to an empty string or false, and
 * setters do nothing.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using DorvaLin.Core.Framework.Common.Controls.Text;

namespace DorvaLin.Android.Core.Views.Controls.Text
{
    /// <summary>
    /// Registers a fixed Java class name so the control can be referenced from Android layouts and
    /// created by the runtime.
    /// </summary>
    [Register("dorvaLin.android.core.views.controls.text.CaptionedTextBlockControl")]
    public class CaptionedTextBlockControl : LinearLayout, ICrossCaptionedTextBlockControl
    {
        TextView _caption;
        TextBlockControl _value;

        public bool Visible
        {
            get { return Visibility == ViewStates.Visible; }
            set { Visibility = value ? ViewStates.Visible : ViewStates.Gone; }
        }

        public string Caption
        {
            get
            {
                return (_caption == null) ? string.Empty : _caption.Text;
            }
            set
            {
                if (_caption == null)
                {
                    return;
                }

                _caption.Text = value;
            }
        }

        public string Text
        {
            get
            {
                return (_value == null) ? string.Empty : _value.Text;
            }
            set
            {
                if (_value == null)
                {
                    return;
                }

                _value.Text = value;
            }
        }

        public bool Multiline
        {
            get { return _value == null ? false : _value.Multiline; }
            set
            {
                if (_value == null)
                {
                    return;
                }

                _value.Multiline = value;
            }
        }
        /// <summary>
        /// The constructors cover creation from code and from XML attributes, and each one runs the
        /// same initialization.
        /// </summary>
        public CaptionedTextBlockControl(Context context) : base(context)
        {
            Initialize(context);
        }

        public CaptionedTextBlockControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        public CaptionedTextBlockControl(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Initialize(context);
        }

        void Initialize(Context context)
        {
            // The layout's views are attached directly to this control. Orientation and layout
            // parameters are then set so caption and value stack vertically across the full parent
            // width.
            View.Inflate(context, Resource.Layout.Control_CaptionedTextBlock, this);

            Orientation = Orientation.Vertical;
            LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);

            _caption = FindViewById<TextView>(Resource.Id.TextBlockControlCaption);
            // If the id is not found, _value stays null, and the properties above then ignore
            // writes.
            _value = FindViewById<TextBlockControl>(Resource.Id.TextBlockControlValue);
        }
    }
}
