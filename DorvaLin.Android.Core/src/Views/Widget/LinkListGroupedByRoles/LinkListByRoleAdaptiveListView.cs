/*
 * Renders link list items as rows of a two-row list layout, binding each row's texts, icon, arrow
 * and enabled state to a LinkListItemViewModel. CreateBindingsForItem receives an inflated row
 * together with its item and wires up these bindings.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Cirrious.CrossCore.Converters;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.ViewModel.Widget.LinkListGroupedByRoles;
using Visibility = Android.Views.ViewStates;

namespace DorvaLin.Android.Core.Views.Widget.LinkListGroupedByRoles
{
    /// <summary>
    /// Register gives the class a fixed Java name so it can be referenced from layout XML; the
    /// three constructors cover creation from code and inflation from XML, with and without a style
    /// attribute.
    /// </summary>
    [Register("dorvaLin.android.core.views.widget.LinkListGroupedByRoles.LinkListByRoleAdaptiveListView")]
    public class LinkListByRoleAdaptiveListView : AdaptiveListView<LinkListItemViewModel>
    {
        public override int ItemTemplateId { get; set; } = Resource.Layout.Widget_ListItem_TwoRows;

        public LinkListByRoleAdaptiveListView(Context context) : base(context)
        {
        }

        public LinkListByRoleAdaptiveListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public LinkListByRoleAdaptiveListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(
            context, attrs, defStyleAttr)
        {
        }

        protected override void CreateBindingsForItem(BindingOwnerListViewItem view, LinkListItemViewModel viewModel)
        {
            // The four child views are looked up by id inside the row, so the item template must
            // contain views with these ids and types.
            var itemMainText = view.FindViewById<TextView>(Resource.Id.itemMainText);
            var itemSecondaryText = view.FindViewById<TextView>(Resource.Id.itemSecondaryText);
            var arrow = view.FindViewById<ImageView>(Resource.Id.itemArrow);
            var itemIcon = view.FindViewById<ImageView>(Resource.Id.itemIcon);

            var bindingSet = view.CreateBindingSet<BindingOwnerListViewItem, LinkListItemViewModel>();
            bindingSet.Bind(itemMainText).For(v => v.Text).To(item => item.Caption).OneWay();
            bindingSet.Bind(itemSecondaryText).For(v => v.Text).To(item => item.Description).OneWay();
            // Description drives both the secondary text and, through the VisibilityString
            // converter, whether that line is shown.
            bindingSet.Bind(itemSecondaryText).For(v => v.Visibility).To(item => item.Description)
                .WithConversion("VisibilityString").OneWay();

            bindingSet.Bind(arrow).For(i => i.Visibility).To(item => item.IsNavigatable)
                .WithConversion("Visibility").OneWay();
            bindingSet.Bind(itemIcon).For("CrossImage").To(vm => vm.Icon).OneWay();
            bindingSet.Bind(itemIcon).For(v => v.Visibility).To(vm => vm.Icon)
                .WithConversion("ImageToVisibility").OneWay();

            // IsNavigatable both shows the arrow and enables the row; this binding gives no mode,
            // so the binding default applies.
            bindingSet.Bind(view).For(v => v.Enabled).To(item => item.IsNavigatable);

            bindingSet.Apply();
        }
    }
}
