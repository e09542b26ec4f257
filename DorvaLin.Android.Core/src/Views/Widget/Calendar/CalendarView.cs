/*
 * Hosts a paged calendar. A pager, fed by a page adapter, sits in a coordinator layout under a
 * toolbar. A view-model's previous, current and next pages, its refresh flag and its day count are
 * bound onto the adapter, and its page-selection flags are bound onto the pager. On each measure
 * the view decides whether the toolbar may collapse and hands the height left for the grid to a
 * row-height provider. An optional header widget can be put at the start of the toolbar.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using Google.Android.Material.AppBar;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Service.RowHeight.Interface;
using DorvaLin.Core.DSL.ViewModel.Widget.Calendar;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using AndroidX.AppCompat.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.CoordinatorLayout.Widget;
using AndroidX.Core.View;
using DorvaLin.Core.Base;
using DorvaLin.Core.Framework.Common.View;
using View = Android.Views.View;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace DorvaLin.Android.Core.Views.Widget.Calendar
{
    /// <summary>
    /// The attribute ties this view to CalendarViewModelBase in read state and default style.
    /// </summary>
    [WidgetViewFor(typeof(CalendarViewModelBase), FormState.Read, FormStyle.Default)]
    public class CalendarView : BindingOwnerCoordinatorLayout, IBindingOwnerWidgetView, IScrollableWidgetView,
        IScrollableView, IFillerView, IChildOwnerWidgetView
    {
        private readonly CalendarViewPager _viewPager;

        private CalendarPageAdapter _adapter;

        private readonly IRowHeightProvider _rowHeightProvider;

        private Toolbar _toolBar;

        public CalendarView(Context context) : base(context)
        {
            Inflate(context, Resource.Layout.Widget_CalendarView, this);

            // OnMeasure writes the height left for the grid into this provider on every pass.
            _rowHeightProvider = DorvaLin.Core.Base.IOC.Construct<IRowHeightProvider>();

            // CreateViewPager also assigns _adapter, and SetBindings reads that field.
            _viewPager = CreateViewPager(context);
            // Adding the pager to this coordinator layout gives it layout params.
            // SetViewPagerLayoutParameters casts those params to CoordinatorLayout.LayoutParams,
            // so it has to run after this call.
            AddView(_viewPager);
            SetViewPagerLayoutParameters();
            // The toolbar comes from the inflated layout. OnMeasure and SetChildren use it without
            // a null check.
            _toolBar = FindViewById<Toolbar>(Resource.Id.CalendarToolBar);

        }

        /// <summary>
        /// ScrollingViewBehavior keeps the pager below the app bar. It also lets the pager's
        /// scrolling drive the toolbar scroll flags that OnMeasure sets.
        /// </summary>
        private void SetViewPagerLayoutParameters() => 
            ((CoordinatorLayout.LayoutParams) _viewPager.LayoutParameters).Behavior = new AppBarLayout.ScrollingViewBehavior();

        private CalendarViewPager CreateViewPager(Context context)
        {
            _adapter = new CalendarPageAdapter(context, this);
            return new CalendarViewPager(context, _adapter);
        }

        public void SetBindings(WidgetViewModel viewModel)
        {
            // Each call builds a new binding context whose data source is the given view model.
            BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);
            var bindingSet = this.CreateBindingSet<CalendarView, CalendarViewModelBase>();

            bindingSet.Bind(_adapter).For(pageAdapter => pageAdapter.PreviousPage)
                .To(vm => vm.PreviousCalendarPage);
            bindingSet.Bind(_adapter).For(pageAdapter => pageAdapter.CurrentPage)
                .To(vm => vm.SelectedCalendarPage);
            // Setting RefreshNeeded or NumberOfDisplayedDays on the adapter calls
            // NotifyDataSetChanged. Because GetItemPosition returns PositionNone, every page is
            // then rebuilt.
            bindingSet.Bind(_adapter).For(pageAdapter => pageAdapter.RefreshNeeded).To(vm => vm.RefreshNeeded);
            bindingSet.Bind(_adapter).For(pageAdapter => pageAdapter.NextPage)
                .To(vm => vm.NextCalendarPage);

            bindingSet.Bind(_adapter).For(pageAdapter => pageAdapter.NumberOfDisplayedDays)
                .To(vm => vm.NumberOfDisplayedDays);

            bindingSet.Bind(_viewPager).For(viewPager => viewPager.NextPageSelected).To(vm => vm.NextPageSelected);
            bindingSet.Bind(_viewPager).For(viewPager => viewPager.PreviousPageSelected)
                .To(vm => vm.PreviousPageSelected);

            bindingSet.Apply();
        }

        /// <summary>
        /// Only the first child is used, as a header placed at the start of the toolbar.
        /// </summary>
        public void SetChildren(IEnumerable<ICrossWidgetView<View>> children)
        {
            // An empty sequence, or a first child with no platform view, leaves the toolbar
            // unchanged.
            var headerView = children.FirstOrDefault()?.PlatformView;
            if (headerView == null) return;
            AddHeaderToToolBar(headerView);
        }

        private void AddHeaderToToolBar(View headerView)
        {
            SetHeaderLayoutParameters(headerView);
            // Index 0 puts the header ahead of any views already in the toolbar.
            _toolBar.AddView(headerView, 0);
        }

        private void SetHeaderLayoutParameters(View headerView)
        {
            // The header fills the toolbar's width and takes the height of its own content.
            CoordinatorLayout.LayoutParams layoutParams =
                new CoordinatorLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
            headerView.LayoutParameters = layoutParams;
        }

        /// <summary>
        /// The toolbar may collapse only when the grid cannot show its default total height below
        /// the toolbar and date header. Example: 1200 container, 150 toolbar, 100 header leave 950;
        /// if the default total is 900, collapse is off.
        /// </summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // The base measure has to run first so that _toolBar.MeasuredHeight is current when it
            // is read below.
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);

            var toolbarLayoutParams = (AppBarLayout.LayoutParams)_toolBar.LayoutParameters;
            var containerSize = MeasureSpec.GetSize(heightMeasureSpec);
            var toolbarSize = _toolBar.MeasuredHeight;
            var headerHeight = Context.Resources.GetDimension(Resource.Dimension.CalendarDateHeaderHeight);

            // Float arithmetic because the header dimension is read as a float.
            var heightLeftForGrid = containerSize - toolbarSize - headerHeight;

            // The test is strict. Example: if the height left is 950 and the default total is also
            // 950, collapse stays enabled.
            if (heightLeftForGrid > _rowHeightProvider.GetDefaultTotalHeight())
                //collapse disabled
                toolbarLayoutParams.ScrollFlags = 0;
            else
                //collapse enabled
                toolbarLayoutParams.ScrollFlags = AppBarLayout.LayoutParams.ScrollFlagScroll |
                                                  AppBarLayout.LayoutParams.ScrollFlagEnterAlways |
                                                  AppBarLayout.LayoutParams.ScrollFlagSnap;

            // The row provider is given the height left after the toolbar and date header so the
            // hour rows fit it; content views read the resulting heights during their own measure.
            _rowHeightProvider.SetHeightForHours(heightLeftForGrid);
        }
    }
}
