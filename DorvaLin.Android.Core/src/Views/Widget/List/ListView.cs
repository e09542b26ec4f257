/*
 * Widget view registered for ListViewModel and MapListViewModel in read state, with LayoutId
 * naming its layout. SetBindings finds the scrollable list, the message view and the caption among
 * its existing children. It gives the list a MassDataListViewAdapter that shares this view's
 * binding context. It then binds caption, items, item selection, scrolling, radial menu, choice
 * mode and message to the view model. The child lookups mean SetBindings has to run once those
 * children exist.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Cirrious.CrossCore.Converters;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.List;
using DorvaLin.Core.DSL.ViewModel.Widget.Map;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.List
{
    [Register("dorvaLin.android.core.views.widget.list.ListView")]
    [WidgetViewFor(typeof(ListViewModel), FormState.Read, FormStyle.Default)]
    [WidgetViewFor(typeof(MapListViewModel), FormState.Read, FormStyle.Default)]
    [InflateWidgetView]
    public class ListView : BindingOwnerLinearLayout, IBindingOwnerWidgetView, IScrollableWidgetView, IScrollableView, IFillerView
    {
        public static readonly int LayoutId = Resource.Layout.Widget_List_List;

        private ScrollableListView _listView;
        private ListMessageView _messageView;
        private TextView _caption;

        public ListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public void SetBindings(WidgetViewModel viewModel)
        {
            _listView = FindViewById<ScrollableListView>(Resource.Id.list);
            _messageView = FindViewById<ListMessageView>(Resource.Id.listMessage);
            _caption = FindViewById<TextView>(Resource.Id.caption);
            // The context is created before the adapter so the adapter receives it, and the
            // binding set below is built against the same context.
            BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);
            _listView.Adapter = new MassDataListViewAdapter(Context, BindingContext);

            var set = this.CreateBindingSet<ListView, ListViewModel>();
            set.Bind(this).For(view => view.Visibility).To(vm => vm.Visibility).WithConversion("Visibility").OneWay();
            // The caption, ItemsSource and ItemClickCommand bindings omit OneWay, so they use the
            // binding's default mode.
            set.Bind(_caption).For(textView => textView.Text).To(vm => vm.Caption);
            set.Bind(_caption).For(textView => textView.Visibility).To(vm => vm.Caption).WithConversion("VisibilityString");
            // String targets such as ListScrollHandler and RadialMenuOnList are matched by name
            // when bindings are applied, so unlike the lambda targets the compiler does not check
            // them.
            set.Bind(_listView).For("ListScrollHandler").To(vm => vm.ScrollHandler).OneWay();
            set.Bind(_listView).For(view => view.ItemsSource).To(vm => vm.Items);
            set.Bind(_listView).For(view => view.ItemClickCommand).To(vm => vm.ItemSelected);
            set.Bind(_listView).For("RadialMenuOnList").To(vm => vm.OpenRadialMenuCommand).OneWay();
            // The BooleanChoiceMode converter maps the KeepSelectionHighlighted flag onto the
            // list's ChoiceMode.
            set.Bind(_listView).For(view => view.ChoiceMode).To(vm => vm.KeepSelectionHighlighted).WithConversion("BooleanChoiceMode").OneWay();
            // Each new Message reaches ListMessageView's setter, which rebuilds its content and
            // visibility.
            set.Bind(_messageView).For(view => view.Message).To(vm => vm.Message).OneWay();
            set.Apply();
        }
    }
}
