/*
 * View pager for calendar pages that adds nothing to BindableViewPager beyond requiring a
 * CalendarPageAdapter in its constructor.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Calendar
{
    public sealed class CalendarViewPager : BindableViewPager
    {
        public CalendarViewPager(Context context, CalendarPageAdapter adapter) : base(context, adapter)
        {
        }
    }
}
