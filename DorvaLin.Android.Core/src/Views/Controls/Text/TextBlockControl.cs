/*
 * A LabelControl that also implements the cross-platform text block interface, whose Text maps
 * onto the same TextView text as the label's.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using DorvaLin.Core.Framework.Common.Controls.Text;

namespace DorvaLin.Android.Core.Views.Controls.Text
{
    [global::Android.Runtime.Register("dorvaLin.android.core.views.controls.text.TextBlockControl")]
    public class TextBlockControl : LabelControl, ICrossTextBlockControl
    {
        public TextBlockControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>
        /// Being protected, the three-argument form is usable only by subclasses; layout inflation
        /// uses the two-argument constructor.
        /// </summary>
        protected TextBlockControl(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        #region ICrossTextBlockControl implementation

        string ICrossTextBlockControl.Text
        {
            get { return base.Text; }
            set { base.Text = value; }
        }

        #endregion
    }
}
