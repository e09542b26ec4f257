/*
 * Shows a list of parent items in read form, using Widget_ParentsListItemRead as the row template.
 * For each row, CreateBindingsForItem binds the caption, the description, the icon and a
 * navigation arrow. It also ties the row's Enabled state to IsNavigatable. Unlike the edit list,
 * it has no remove image and no mandatory marking.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.ViewModel.Widget.Parents;

namespace DorvaLin.Android.Core.Views.Widget.Parents
{
    [Register("dorvaLin.android.core.views.widget.parents.ParentsAdaptiveListReadView")]
    public class ParentsAdaptiveListReadView : AdaptiveListView<ParentsListItemViewModelBase>
    {
        public override int ItemTemplateId { get; set; } = Resource.Layout.Widget_ParentsListItemRead;

        public ParentsAdaptiveListReadView(Context context) : base(context)
        {
        }

        public ParentsAdaptiveListReadView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ParentsAdaptiveListReadView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected override void CreateBindingsForItem(BindingOwnerListViewItem view,
            ParentsListItemViewModelBase viewModel)
        {
            // The row is expected to be a ParentsListItemReadView, because the binding set is
            // created on it and IndentWidth is set on it.
            var customView = view as ParentsListItemReadView;
            var mainText = view.FindViewById<TextView>(Resource.Id.itemMainText);
            var secondaryText = view.FindViewById<TextView>(Resource.Id.itemSecondaryText);
            var arrow = view.FindViewById<ImageView>(Resource.Id.itemArrow);
            var icon = view.FindViewById<ImageView>(Resource.Id.itemIcon);
            var jobSet = customView.CreateBindingSet<ParentsListItemReadView, ParentsListItemViewModel>();
            jobSet.Bind(mainText).For(v => v.Text).To(item => item.Caption).OneWay();
            jobSet.Bind(secondaryText).For(v => v.Text).To(item => item.Description).OneWay();
            jobSet.Bind(secondaryText).For(v => v.Visibility).To(item => item.Description).WithConversion("VisibilityString", null);
            // The arrow's visibility follows IsNavigatable through the Visibility converter.
            jobSet.Bind(arrow).For(i => i.Visibility).To(item => item.IsNavigatable).WithConversion("Visibility", null);
            jobSet.Bind(icon).For("CrossImage").To(item => item.Icon).OneWay();
            jobSet.Bind(icon).For(v => v.Visibility).To(vm => vm.Icon).WithConversion("ImageToVisibility", null).OneWay();
            // Here the row view itself is bound for Enabled, not customView. It uses the same
            // IsNavigatable flag as the arrow, so the arrow's visibility and the row's enabled
            // state follow one value.
            jobSet.Bind(view).For(v => v.Enabled).To(item => item.IsNavigatable);
            jobSet.Bind(customView).For(v => v.IndentWidth).To(item => item.IndentWidth);
            // Apply turns on every binding declared above at once.
            jobSet.Apply();
        }
    }
}
