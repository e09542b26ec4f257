/*
 * Fills its parent with a scroll view that wraps a padded vertical list of section views with
 * dividers between them. Horizontal swipes on it run view-model commands. SetBindings binds the
 * refresh flag, the refresh command and the two swipe commands. It then builds the swipe detector
 * from the current command values and only afterwards adds the scroll view to this frame. Both
 * touch overrides use the detector, and that field is assigned only in SetBindings, so they rely
 * on SetBindings having run.
 */
using System.Windows.Input;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using System.Linq;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Core.DSL.ViewModel.Widget.Cockpit;
using DorvaLin.Core.Framework.Widget.View;
using AndroidX.Core.Content;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Android.Core.Views.Widget.Cockpit
{
    [WidgetViewForAttribute(typeof(CockpitViewModel))]
    public sealed class CockpitView : BindingOwnerFrameLayout, IBindingOwnerWidgetView, IChildOwnerWidgetView
    {
        private readonly LinearLayout _cockpitSectionContainerLinearLayout;
        private readonly ScrollView _containerScrollView;

        /// <summary>
        /// Assigned only in SetupSwipeDetector, which runs after the bindings are applied.
        /// </summary>
        private SwipeDetector _swipeDetector;

        public bool IsRefreshable { get; set; }

        public ICommand RefreshCommand { get; set;  }
        public ICommand SwipeLeftCommand { get; set; }
        public ICommand SwipeRightCommand { get; set; }

        public CockpitView(Context context) : base(context)
        {
            // MatchParent on both axes makes the cockpit fill the area its parent gives it.
            LayoutParameters = new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
            _cockpitSectionContainerLinearLayout = new LinearLayout(Context);

            _cockpitSectionContainerLinearLayout.Orientation = global::Android.Widget.Orientation.Vertical;

            _cockpitSectionContainerLinearLayout.ShowDividers = ShowDividers.Middle;
            _cockpitSectionContainerLinearLayout.SetDividerDrawable(ContextCompat.GetDrawable(Context, Resource.Drawable.item_divider_normal));
            // The FormMargin dimension is read in pixels and applied as equal padding on all four
            // sides of the section list.
            var dimension = Resources.GetDimensionPixelSize(Resource.Dimension.FormMargin);
            _cockpitSectionContainerLinearLayout.SetPadding(dimension, dimension, dimension, dimension);

            _containerScrollView = new ScrollView(Context);
            // The section list scrolls as one column, but the scroll view is added to this frame
            // only later, in SetupFinalizedView.
            _containerScrollView.AddView(_cockpitSectionContainerLinearLayout);
        }

        public void SetChildren(IEnumerable<ICrossWidgetView<View>> children)
        {
            // Sections are appended in enumeration order to the inner linear layout, not to this
            // frame, so they scroll together.
            foreach (var child in children.Select(child => child.PlatformView))
            {
                _cockpitSectionContainerLinearLayout.AddView(child);
            }
        }

        public void SetBindings(WidgetViewModel viewModel)
        {
            BindingContext = new Cirrious.MvvmCross.Binding.Droid.BindingContext.MvxAndroidBindingContext(Context, this, viewModel);
            var set = this.CreateBindingSet<CockpitView, CockpitViewModel>();
            set.Bind(this)
               .For(view => view.RefreshCommand)
               .To(vm => vm.RefreshCommand)
               .OneWay();

            set.Bind(this)
               .For(view => view.IsRefreshable)
               .To(vm => vm.IsRefreshable)
               .OneWay();

            // A left swipe runs the next-day command and a right swipe runs the previous-day
            // command.
            set.Bind(this)
               .For(view => view.SwipeLeftCommand)
               .To(vm => vm.NextDayCommand)
               .OneWay();
            set.Bind(this)
               .For(view => view.SwipeRightCommand)
               .To(vm => vm.PreviousDayCommand)
               .OneWay();

            set.Apply();

            // Runs after Apply so that the detector is given the command properties as set by the
            // bindings. The detector holds those references, so later changes to the properties do
            // not reach it.
            SetupFinalizedView();
        }

        private void SetupFinalizedView()
        {

            SetupSwipeDetector();
            AddView(_containerScrollView);

        }

        private void SetupSwipeDetector()
        {
            _swipeDetector = new SwipeDetector(SwipeLeftCommand, SwipeRightCommand);
        }

        /// <summary>
        /// Returning true takes the rest of the touch stream away from the scroll view and its
        /// children. Returning false leaves the stream with them, so only gestures the detector
        /// calls swipes are taken over.
        /// </summary>
        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            return _swipeDetector.IsSwipeGesture(ev);
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            // After interception, events arrive here; the detector's result tells Android whether
            // the event was consumed.
            return _swipeDetector.OnTouchEvent(e);
        }
    }
}
