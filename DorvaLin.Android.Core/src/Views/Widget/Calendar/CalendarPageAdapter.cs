/*
 * Pager adapter that builds one calendar page per item, binds the page's header and content
 * canvases to its CalendarPageViewModel, and keeps the vertical scroll of all live pages in step.
 * Pages report scrolls through CalendarScrollView.ScrolledToPosition. The adapter stores the
 * latest offset, forwards it to every other registered page and hands it to newly created pages as
 * their starting position. Registration happens in InstantiateItem and is undone in DestroyItem.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.ViewModel.Widget.Calendar;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Calendar
{
    public class CalendarPageAdapter : BindablePagerAdapter
    {
        private readonly CalendarView _calendarView;

        /// <summary>
        /// Null until some page has reported a scroll after its initial positioning; while it is
        /// null, new pages fall back to the start-of-day offset.
        /// </summary>
        private int? _currentScrollPosition;

        /// <summary>
        /// Scroll views of the pages currently instantiated; the set ignores a duplicate add.
        /// </summary>
        private readonly HashSet<CalendarScrollView> _scrollViews = new HashSet<CalendarScrollView>();

        private int _numberOfDisplayedDays;

        /// <summary>
        /// Changing the day count notifies the pager, and because GetItemPosition returns
        /// PositionNone, that makes the pager rebuild its pages; RefreshNeeded works the same way.
        /// </summary>
        public int NumberOfDisplayedDays
        {
            get { return _numberOfDisplayedDays; }
            set
            {
                _numberOfDisplayedDays = value;
                NotifyDataSetChanged();
            }
        }

        private bool _refreshNeeded;

        public bool RefreshNeeded
        {
            get { return _refreshNeeded; }
            set
            {
                _refreshNeeded = value;
                NotifyDataSetChanged();
            }
        }

        public CalendarPageAdapter(Context context, CalendarView calendarView) : base(context)
        {
            _calendarView = calendarView;
        }

        protected override int PageLayoutId => Resource.Layout.CalendarPageLayout;

        /// <summary>
        /// Both canvases share the page view model as ViewModel. The content canvas gets
        /// DrawableCalendarRecords and DoubleTapCommand, the header gets DrawableAllDayRecords and
        /// WholeDaySectionDoubleTapCommand, and both open the same radial-menu command.
        /// </summary>
        protected override void SetBindingsForItem(int position, View view, object dataObjectViewModel)
        {
            var contentView = view.FindViewById<CalendarContentView>(Resource.Id.CalendarScrollableArea);
            var headerView = view.FindViewById<CalendarHeaderView>(Resource.Id.CalendarHeaderView);

            var bindingSet = ((BindingOwnerLinearLayout) view).CreateBindingSet<BindingOwnerLinearLayout, CalendarPageViewModel>();
            bindingSet.Bind(contentView).For(v => v.ViewModel).To(d => d).OneWay();
            bindingSet.Bind(contentView).For(v => v.DrawableRecords).To(d => d.DrawableCalendarRecords).OneWay();

            bindingSet.Bind(headerView).For(v => v.ViewModel).To(d => d).OneWay();
            bindingSet.Bind(headerView).For(v => v.DrawableRecords).To(d => d.DrawableAllDayRecords).OneWay();

            bindingSet.Bind(contentView).For(c => c.DoubleTappedCommand).To(vm => vm.DoubleTapCommand);
            bindingSet.Bind(headerView).For(c => c.DoubleTappedCommand).To(vm => vm.WholeDaySectionDoubleTapCommand);
            bindingSet.Bind(contentView).For(canvas => canvas.OpenRadialMenuCommand).To(vm => vm.OpenRadialMenuCommand).OneWay();

            bindingSet.Bind(headerView).For(canvas => canvas.OpenRadialMenuCommand).To(vm => vm.OpenRadialMenuCommand).OneWay();

            bindingSet.Apply();
        }

        /// <summary>
        /// Reporting every page as no longer present makes NotifyDataSetChanged destroy and
        /// recreate all pages instead of keeping them.
        /// </summary>
        public override int GetItemPosition(Java.Lang.Object objectValue) =>
            PositionNone;

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            var pageView = (ViewGroup)base.InstantiateItem(container, position);
            var calendarScrollView = pageView.FindViewById<CalendarScrollView>(Resource.Id.CalendarMainArea);
            calendarScrollView.InitialScrollPosition = _currentScrollPosition;

            calendarScrollView.ScrolledToPosition += PageViewOnScrolledToPosition;
            _scrollViews.Add(calendarScrollView);
            return pageView;
        }

        /// <summary>
        /// The sender is skipped because it is already at the reported offset; for example, a
        /// scroll to 600 on one page moves every other live page to 600.
        /// </summary>
        private void PageViewOnScrolledToPosition(object sender, ScrolledToPositionEventArgs eventArgs)
        {
            _currentScrollPosition = eventArgs.VerticalPosition;
            foreach (var scrollView in _scrollViews)
            {
                if (scrollView != sender)
                {
                    scrollView.ScrollCalendarGrid(_currentScrollPosition.Value);
                }
            }
        }

        /// <summary>
        /// Unsubscribing and removing here stops destroyed pages from receiving or sending scroll
        /// synchronization.
        /// </summary>
        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object objectValue)
        {
            var calendarScrollView = ((ViewGroup) objectValue).FindViewById<CalendarScrollView>(Resource.Id.CalendarMainArea);
            calendarScrollView.ScrolledToPosition -= PageViewOnScrolledToPosition;
            _scrollViews.Remove(calendarScrollView);
            base.DestroyItem(container, position, objectValue);
        }
    }
}
