/*
 * Binds each row of a list of parent entries to its item view model. The base list inflates rows
 * from the Widget_Parents_ListItem layout and calls CreateBindingsForItem once per row with the
 * row view and its view model. That method finds the row's child views and binds them one-way to
 * the view model through a binding set. It also binds the row's own Enabled, IndentWidth and
 * Mandatory properties, whose setters on ParentsListItemView change the row's look.
 */
using Android.Content;
using Android.Graphics;
using Android.Gms.Common.Apis;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Graphics;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.ViewModel.Widget.Parents.Item;
using DorvaLin.Core.Drawing;

namespace DorvaLin.Android.Core.Views.Widget.Parents
{
    [Register("dorvaLin.android.core.views.widget.parents.ParentsListAdaptiveListView")]
    public class ParentsListAdaptiveListView : AdaptiveListView<ParentsListItemViewModel>
    {
        public override int ItemTemplateId { get; set; } = Resource.Layout.Widget_Parents_ListItem;

        public ParentsListAdaptiveListView(Context context) : base(context) { }

        public ParentsListAdaptiveListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public ParentsListAdaptiveListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
  
        #region Binding

        protected override void CreateBindingsForItem(BindingOwnerListViewItem view, ParentsListItemViewModel viewModel)
        {
            // Only rows that are a ParentsListItemView get bindings; any other row view is left
            // unbound without an error.
            if (!(view is ParentsListItemView listItem))
            {
                return;
            }

            var mainTextView = listItem.FindViewById<TextView>(Resource.Id.itemMainText);
            var secondaryTextView = listItem.FindViewById<TextView>(Resource.Id.itemSecondaryText);
            var removeIcon = listItem.FindViewById<ImageView>(Resource.Id.removeIcon);
            var navigateIcon = listItem.FindViewById<ImageView>(Resource.Id.navigateIcon);
            var icon = listItem.FindViewById<ImageView>(Resource.Id.itemIcon);

            // The binding set belongs to the row view, so its bindings live in that row's binding
            // context. Every binding is OneWay, so the view only shows view model values and never
            // writes back.
            var set = listItem.CreateBindingSet<ParentsListItemView, ParentsListItemViewModel>();
            set.Bind(mainTextView).For(v => v.Text).To(vm => vm.Caption).OneWay();
            set.Bind(secondaryTextView).For(v => v.Text).To(vm => vm.Description).OneWay();
            // Description drives both the text and the visibility of the second line, so an item
            // without a description can hide that row through the "VisibilityString" converter.
            set.Bind(secondaryTextView).For(v => v.Visibility).To(vm => vm.Description).WithConversion("VisibilityString", null).OneWay();
            set.Bind(removeIcon).For(v => v.Visibility).To(vm => vm.IsRemovable).WithConversion("Visibility", null).OneWay();
            set.Bind(removeIcon).For("Click").To(vm => vm.RemoveCommand).OneWay();
            set.Bind(navigateIcon).For(v => v.Visibility).To(vm => vm.NavigatesForward).WithConversion("Visibility", null).OneWay();
            set.Bind(icon).For("CrossImage").To(vm => vm.Icon).OneWay();
            // Icon likewise feeds both the image and, through "ImageToVisibility", whether the
            // icon view is shown.
            set.Bind(icon).For(v => v.Visibility).To(vm => vm.Icon).WithConversion("ImageToVisibility", null).OneWay();
            set.Bind(listItem).For(v => v.Enabled).To(vm => vm.IsEnabled).OneWay();
            // Binding to the row's own properties makes their setters run on every change, which
            // updates the left padding and the background.
            set.Bind(listItem).For(v => v.IndentWidth).To(vm => vm.IndentWidth).OneWay();
            set.Bind(listItem).For(v => v.Mandatory).To(vm => vm.Mandatory).OneWay();
            set.Apply();
        }
     
        #endregion
    }
}
