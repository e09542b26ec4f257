/*
 * Supplies the list control for grouped-value rows: it names the grouped-values row layout and, in
 * CreateBindingsForItem, binds each row's caption, icon, value box, value color and forward arrow
 * to that row's view model. The row type GroupedValuesListItemView is a base-class type argument,
 * so the override gets that type and can bind its ValueColor property directly.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.ViewModel.Widget.List;

namespace DorvaLin.Android.Core.Views.Widget.List
{
    [Register("dorvaLin.android.core.views.widget.list.GroupedValuesAdaptiveListView")]
    public sealed class GroupedValuesAdaptiveListView : AdaptiveListView<GroupedValuesListItemViewModel, GroupedValuesListItemView>
    {
        /// <summary>
        /// CreateBindingsForItem looks up itemMainText, itemIcon, listItemValueBox and itemArrow by
        /// id in this layout, so a replacement template needs the same ids for those bindings to
        /// find their views.
        /// </summary>
        public override int ItemTemplateId { get; set; } = Resource.Layout.Widget_ListItem_GroupedValuesList;

        public GroupedValuesAdaptiveListView(Context context) : base(context)
        {
        }

        public GroupedValuesAdaptiveListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public GroupedValuesAdaptiveListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected override void CreateBindingsForItem(
            GroupedValuesListItemView view,
            GroupedValuesListItemViewModel viewModel)
        {
            var itemMainText = view.FindViewById<TextView>(Resource.Id.itemMainText);
            var itemIcon = view.FindViewById<ImageView>(Resource.Id.itemIcon);
            var itemValue = view.FindViewById<TextView>(Resource.Id.listItemValueBox);
            var itemArrow = view.FindViewById<ImageView>(Resource.Id.itemArrow);

            // Apply activates the whole set, so every Bind call has to come before it.
            var b = view.CreateBindingSet<GroupedValuesListItemView, GroupedValuesListItemViewModel>();
            b.Bind(itemMainText).For(v => v.Text).To(vm => vm.Caption).OneWay();
            // Caption feeds two bindings: the label text and, through the VisibilityString
            // converter, the label's visibility.
            b.Bind(itemMainText).For(v => v.Visibility).To(vm => vm.Caption).WithConversion("VisibilityString").OneWay();
            b.Bind(itemIcon).For("CrossImage").To(vm => vm.Icon).OneWay();
            b.Bind(itemIcon).For(v => v.Visibility).To(vm => vm.Icon).WithConversion("ImageToVisibility").OneWay();
            b.Bind(itemValue).For(v => v.Text).To(vm => vm.Value).OneWay();
            // Unlike the caption, the value's visibility comes from its own property,
            // ValueVisible, rather than from Value.
            b.Bind(itemValue).For(v => v.Visibility).To(vm => vm.ValueVisible).WithConversion("Visibility").OneWay();
            // The target is the row view itself, not the TextView; its ValueColor setter repaints
            // the value box whenever the bound color changes.
            b.Bind(view).For(v => v.ValueColor).To(vm => vm.ValueColor).OneWay();
            b.Bind(itemArrow).For(v => v.Visibility).To(vm => vm.NavigatesForward).WithConversion("Visibility").OneWay();
            b.Apply();
        }
    }
}
