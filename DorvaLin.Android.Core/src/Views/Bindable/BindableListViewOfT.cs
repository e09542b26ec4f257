using Android.Content;
using Android.Util;

namespace DorvaLin.Android.Core.Views.Bindable
{
    /// <summary>
    /// A <see cref="BindableListView"/> named by the type of its rows' items (layouts inflate these by their
    /// registered Java names).
    /// </summary>
    public class BindableListView<TItem> : BindableListView
    {
        public BindableListView(Context context)
            : base(context)
        {
        }

        public BindableListView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public BindableListView(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }
    }
}
