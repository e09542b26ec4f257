/*
 * A list view that measures its full content height, so every attachment row is laid out rather
 * than scrolled.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using DorvaLin.Android.Core.Views.Bindable;


namespace DorvaLin.Android.Core.Views.Widget.Email
{
    [Register("dorvaLin.android.core.views.widget.email.EmailAttachmentItemListView")]
    public class EmailAttachmentItemListView : BindableListView
    {
        public EmailAttachmentItemListView(Context context) : base(context)
        {
        }

        public EmailAttachmentItemListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public EmailAttachmentItemListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context,
            attrs, defStyleAttr)
        {
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // MeasureSpec keeps its mode in the top two bits, so the largest size it can carry is
            // int.MaxValue >> 2 (536870911). AtMost with that bound lets the list take as much
            // height as its rows need.
            var expandSpec = MeasureSpec.MakeMeasureSpec(int.MaxValue >> 2, MeasureSpecMode.AtMost);
            base.OnMeasure(widthMeasureSpec, expandSpec);
        }
    }
}
