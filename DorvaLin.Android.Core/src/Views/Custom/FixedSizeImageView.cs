/*
 * An ImageView that passes layout requests on only while it still lacks a nonzero measured size.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace DorvaLin.Android.Core.Views.Custom
{
    [Register("dorvaLin.android.core.views.custom.FixedSizeImageView")]
    public class FixedSizeImageView : ImageView
    {
        #region Constructor

        protected FixedSizeImageView(System.IntPtr javaReference, JniHandleOwnership transfer) :
            base(javaReference, transfer)
        {
        }

        public FixedSizeImageView(Context context) :
            base(context)
        {
        }

        public FixedSizeImageView(Context context, IAttributeSet attrs) :
            base(context, attrs)
        {
        }

        public FixedSizeImageView(Context context, IAttributeSet attrs, int defStyleAttr) :
            base(context, attrs, defStyleAttr)
        {
        }

        public FixedSizeImageView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) :
            base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        /// <summary>
        /// If the measured size is 0x0, the request reaches the base and a layout pass follows.
        /// Once the view has been measured, for example at 120x80, its own requests are dropped. A
        /// layout started by a parent still measures it.
        /// </summary>
        public override void RequestLayout()
        {
            // Hack to prevent image resizing by any layout operation reason it
            // fail due to changes in screen layout
            if (MeasuredWidth == 0 || MeasuredHeight == 0)
            {
                base.RequestLayout();
            }
        }

        #endregion Constructor
    }
}
