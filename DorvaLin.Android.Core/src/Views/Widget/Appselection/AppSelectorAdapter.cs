/*
 * Adapter that fills the app grids with AppSelectorItemView cells. The base adapter inflates the
 * item template and calls SetBindingsForItem for each cell. That method sets the cell's top
 * padding from the size provider. It then binds the color, name, icon, id and text color of an
 * AppNetworkItemViewModel to the cell through a fresh binding context.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.ViewModel.Widget.Appselection;

namespace DorvaLin.Android.Core.Views.Widget.Appselection
{
    public class AppSelectorAdapter : BindableAdapter
    {
        /// <summary>
        /// Read each time a cell is bound, so it must be non-null by the time the first cell is
        /// bound.
        /// </summary>
        private readonly IAppSelectorSizeProvider _appSelectorSizeProvider;

        public AppSelectorAdapter(Context context, IMvxBindingContext bindingContext, IAppSelectorSizeProvider appSelectorSizeProvider)
            : base(context, bindingContext)
        {
            _appSelectorSizeProvider = appSelectorSizeProvider;
            ItemTemplateId = Resource.Layout.Widget_Appselection_AppSelector_Item;
        }

        protected override void SetBindingsForItem(int position, global::Android.Views.View view, object itemDataContext)
        {
            // The item template's root must be an AppSelectorItemView, or this cast throws
            // InvalidCastException.
            var itemView = (AppSelectorItemView)view;
            // Only the top padding is taken from the provider; the other sides keep the
            // view's existing padding.
            itemView.SetPadding(view.PaddingLeft, GetIconTopMargin(), view.PaddingRight, view.PaddingBottom);

            var labelView = itemView.FindViewById<TextView>(Resource.Id.AppSelectorItemLabelId);
            var iconView = itemView.FindViewById<ImageView>(Resource.Id.AppSelectorItemIconId);
            
            // Each call builds a new binding context for the cell, with the item as its data
            // context, so the bindings below target that item.
            itemView.BindingContext = new MvxAndroidBindingContext(Context, null, itemDataContext);

            var set = itemView.CreateBindingSet<AppSelectorItemView, AppNetworkItemViewModel>();
            set.Bind(view)
               .For("BackgroundColor")
               .To(vm => vm.Color)
               .WithConversion("AndroidColor")
               .OneWay();
            set.Bind(labelView)
               .For(tv => tv.Text)
               .To(vm => vm.Name)
               .OneWay();
            set.Bind(iconView)
               .For("CrossImage")
               .To(vm => vm.Icon)
               .OneWay();
            // The label's content description comes from the item Id rather than its Name.
            set.Bind(labelView)
               .For("ContentDescription")
               .To(vm => vm.Id)
               .OneWay();
            set.Bind(labelView)
               .For("TextColor")
               .To(vm => vm.TextColor)
               .WithConversion("AndroidColor")
               .OneWay();
            set.Apply();
        }

        private int GetIconTopMargin()
        {
            // Converts the provider's icon margin from points to pixels for the top padding set on
            // the cell.
            return Context.ConvertPointsToPixels(_appSelectorSizeProvider.DesiredIconMargin);
        }
    }
}
