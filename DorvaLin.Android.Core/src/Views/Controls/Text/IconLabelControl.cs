/*
 * Shows an icon next to a text label in a horizontal row, both inflated from a layout, and
 * implements the cross-platform icon label interface. Text reads and writes the label view,
 * Multiline switches it between single-line and multi-line mode, and Icon applies an image to the
 * icon view. Multiline and Icon also keep the assigned value for their getters.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using DorvaLin.Android.Core.Util;
using DorvaLin.Core.Framework.Common.Controls.Text;
using DorvaLin.Core.Framework.Common.Imaging;

namespace DorvaLin.Android.Core.Views.Controls.Text
{
    public class IconLabelControl : LinearLayout, ICrossIconLabelControl
    {
        ImageView _iconView;
        TextView _labelView;
        /// <summary>
        /// Cached because the getter reports the last assigned value rather than reading it back
        /// from the TextView.
        /// </summary>
        bool _multiline;
        ICrossImage _icon;

        #region ICrossControl implementation

        public bool Visible
        {
            get { return Visibility == ViewStates.Visible; }
            set { Visibility = value ? ViewStates.Visible : ViewStates.Gone; }
        }

        #endregion

        #region ICrossLabelControl implementation

        public string Text
        {
            get { return _labelView == null ? string.Empty : _labelView.Text; }
            set
            {
                if (_labelView != null)
                {
                    _labelView.Text = value;
                }
            }
        }

        public bool Multiline
        {
            get { return _multiline; }
            set
            {
                _multiline = value;
                // Multiline true turns single-line mode off; false turns it on.
                _labelView.SetSingleLine(!_multiline);
            }
        }

        public ICrossImage Icon
        {
            get { return _icon; }
            set
            {
                _icon = value;

                // The image is stored even when there is no icon view, so Icon still returns it.
                if (_iconView != null)
                {
                    value.SetToImageView(_iconView);
                }
            }
        }

        #endregion

        #region Constructors

        public IconLabelControl(Context context) : base(context)
        {
            Initialize(context);
        }

        public IconLabelControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        public IconLabelControl(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Initialize(context);
        }

        #endregion

        void Initialize(Context context)
        {
            // Children are attached directly to this control, which is laid out as a horizontal
            // row at full width and content height.
            View.Inflate(context, Resource.Layout.Control_IconLabel, this);

            Orientation = Orientation.Horizontal;
            LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);

            _iconView = FindViewById<ImageView>(Resource.Id.Icon);
            _labelView = FindViewById<TextView>(Resource.Id.Label);
        }
    }
}
