/*
 * List control for mass-data items using a two-row template. For each row it binds caption and
 * description text, their visibility, strikethrough for deactivated items, a main icon, an overlay
 * icon given by drawable name, and a forward arrow. It derives from the single-type-argument
 * AdaptiveListView, so CreateBindingsForItem receives a plain BindingOwnerListViewItem and its
 * bindings target only child views found by id.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.ViewModel.Widget.List;

namespace DorvaLin.Android.Core.Views.Widget.List
{
    [Register("dorvaLin.android.core.views.widget.list.MassDataAdaptiveListView")]
    public class MassDataAdaptiveListView : AdaptiveListView<MassDataListItemViewModel>
    {
        /// <summary>
        /// CreateBindingsForItem looks up five ids in this template, so a replacement layout needs
        /// all of them for each binding to find its view.
        /// </summary>
        public override int ItemTemplateId { get; set; } = Resource.Layout.Widget_ListItem_TwoRows;

        public MassDataAdaptiveListView(Context context) : base(context)
        {
        }

        public MassDataAdaptiveListView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public MassDataAdaptiveListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        protected override void CreateBindingsForItem(
            BindingOwnerListViewItem view,
            MassDataListItemViewModel viewModel)
        {
            var itemMainText = view.FindViewById<TextView>(Resource.Id.itemMainText);
            var itemSecondaryText = view.FindViewById<TextView>(Resource.Id.itemSecondaryText);
            var itemIcon = view.FindViewById<ImageView>(Resource.Id.itemIcon);
            var itemOverlayIcon = view.FindViewById<ImageView>(Resource.Id.itemOverlayIcon);
            var itemArrow = view.FindViewById<ImageView>(Resource.Id.itemArrow);

            var b = view.CreateBindingSet<BindingOwnerListViewItem, MassDataListItemViewModel>();
            b.Bind(itemMainText).For(v => v.Text).To(vm => vm.Caption).OneWay();
            b.Bind(itemMainText).For(v => v.Visibility).To(vm => vm.Caption).WithConversion("VisibilityString").OneWay();
            // Deactivated also strikes through the description, so both text lines of a
            // deactivated row are struck through.
            b.Bind(itemMainText).For("Strikethrough").To(vm => vm.Deactivated).OneWay();

            b.Bind(itemSecondaryText).For(v => v.Text).To(vm => vm.Description).OneWay();
            b.Bind(itemSecondaryText).For(v => v.Visibility).To(vm => vm.Description).WithConversion("VisibilityString").OneWay();
            b.Bind(itemSecondaryText).For("Strikethrough").To(vm => vm.Deactivated).OneWay();

            // The main icon binds an image object through CrossImage and hides through
            // ImageToVisibility.
            b.Bind(itemIcon).For("CrossImage").To(vm => vm.Icon).OneWay();
            b.Bind(itemIcon).For(v => v.Visibility).To(vm => vm.Icon).WithConversion("ImageToVisibility").OneWay();

            // The overlay icon is a drawable name string, so its visibility uses VisibilityString,
            // as the text lines do.
            b.Bind(itemOverlayIcon).For("DrawableName").To(vm => vm.OverlayIcon).OneWay();
            b.Bind(itemOverlayIcon).For(v => v.Visibility).To(vm => vm.OverlayIcon).WithConversion("VisibilityString").OneWay();

            // The arrow is shown or hidden from the NavigatesForward flag through the Visibility
            // converter, as in the grouped list.
            b.Bind(itemArrow).For(i => i.Visibility).To(item => item.NavigatesForward).WithConversion("Visibility").OneWay();
            b.Apply();
        }
    }
}
