/*
 * Shows cockpit sections as a vertical list inside a scroll view that fills its parent, and maps
 * swipes to day navigation. The constructor builds a padded LinearLayout with dividers and wraps
 * it in a ScrollView. SetChildren appends each child widget's platform view to that layout.
 * SetBindings binds the refresh and swipe commands from CockpitViewModel, and only after applying
 * them does it create the SwipeDetector and attach the ScrollView to this view, so both touch
 * handling and the visible content depend on SetBindings having run.
 */
using System.Linq;
using Android.Content;
using AndroidX.Core.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.ViewModel.Widget.Cockpit;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Internal
{
  [WidgetViewFor(typeof(CockpitViewModel))]
  public sealed class CockpitView : BindingOwnerFrameLayout, IChildOwnerWidgetView, IScrollableWidgetView
  {
    public bool IsRefreshable { get; set; }
    public System.Windows.Input.ICommand RefreshCommand { get; set; }

    public System.Windows.Input.ICommand SwipeLeftCommand { get; set; }
    public System.Windows.Input.ICommand SwipeRightCommand { get; set; }

    private readonly LinearLayout _cockpitSectionContainerLinearLayout;

    private readonly ScrollView _containerScrollView;

    private SwipeDetector _swipeDetector;

    public CockpitView(Context context) : base(context)
    {
      LayoutParameters = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent,
        ViewGroup.LayoutParams.MatchParent);

      _cockpitSectionContainerLinearLayout = new LinearLayout(Context)
      {
        Orientation = Orientation.Vertical
      };

      // Dividers are drawn only between sections, not before the first or after the last.
      _cockpitSectionContainerLinearLayout.ShowDividers = ShowDividers.Middle;
      _cockpitSectionContainerLinearLayout.SetDividerDrawable(ContextCompat.GetDrawable(Context, Resource.Drawable.item_divider_normal));

      // The same FormMargin pixel size pads all four sides of the section list.
      var padding = Resources.GetDimensionPixelSize(Resource.Dimension.FormMargin);
      _cockpitSectionContainerLinearLayout.SetPadding(padding, padding, padding, padding);

      _containerScrollView = new ScrollView(Context);
      _containerScrollView.AddView(_cockpitSectionContainerLinearLayout);
    }

    public void SetChildren(System.Collections.Generic.IEnumerable<ICrossWidget<View>> children)
    {
      foreach (var child in children.Select(child => child.PlatformView))
      {
        _cockpitSectionContainerLinearLayout.AddView(child);
      }
    }

    public void SetBindings(WidgetViewModel viewModel)
    {
      BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);
      var bindingSet = this.CreateBindingSet<CockpitView, CockpitViewModel>();
      bindingSet.Bind(this)
        .For(view => view.RefreshCommand)
        .To(vm => vm.RefreshCommand)
        .OneWay();
      bindingSet.Bind(this)
        .For(view => view.IsRefreshable)
        .To(vm => vm.IsRefreshable)
        .OneWay();
      // A left swipe moves to the next day and a right swipe to the previous one.
      bindingSet.Bind(this)
        .For(view => view.SwipeLeftCommand)
        .To(vm => vm.NextDayCommand)
        .OneWay();
      bindingSet.Bind(this)
        .For(view => view.SwipeRightCommand)
        .To(vm => vm.PreviousDayCommand)
        .OneWay();
      bindingSet.Apply();
      // Runs after Apply so the SwipeDetector receives the command objects the bindings have just
      // assigned; the detector holds those references rather than reading the properties again.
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
    /// Returning true when the detector sees a swipe takes the gesture away from the ScrollView and
    /// the child views, so the remaining events of that gesture go to OnTouchEvent here.
    /// </summary>
    public override bool OnInterceptTouchEvent(MotionEvent ev)
    {
      return _swipeDetector.IsSwipeGesture(ev);
    }
    
    public override bool OnTouchEvent(MotionEvent e)
    {
      return _swipeDetector.OnTouchEvent(e);
    }
  }
}
