/*
 * A TextView that implements the cross-platform label interface, mapping its Text onto the
 * TextView's own text and toggling single-line mode for Multiline.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;
using DorvaLin.Core.Framework.Common.Controls.Text;

namespace DorvaLin.Android.Core.Views.Controls.Text
{
        [global::Android.Runtime.Register("dorvaLin.android.core.views.controls.text.LabelControl")]
    public class LabelControl : TextView, ICrossLabelControl
    {
        bool _multiline;

        #region ICrossControl

        public bool Visible
        {
            get { return Visibility == ViewStates.Visible; }
            set { Visibility = value ? ViewStates.Visible : ViewStates.Gone; }
        }

        #endregion

        #region ICrossLabelControl implementation

        public bool Multiline
        {
            get { return _multiline; }
            set
            {
                _multiline = value;
                SetSingleLine(!_multiline);
            }
        }

        /// <summary>
        /// The explicit implementation keeps the interface's Text from clashing with the inherited
        /// TextView.Text, while both refer to the same content.
        /// </summary>
        string ICrossLabelControl.Text
        {
            get { return base.Text; }
            set { base.Text = value; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Both constructors take attributes, so the control is created through layout inflation or
        /// with an attribute set.
        /// </summary>
        public LabelControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public LabelControl(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs,defStyleAttr)
        {
        }

        #endregion

    }
}
