/*
 * Adapter that binds each row of a mass-data list to a MassDataListItemViewModel using the
 * Widget_ListItem_TwoRows template. For each row, SetBindingsForItem gives the row view a new
 * MvxAndroidBindingContext whose source is the row's data object. It then binds captions, icons
 * and the arrow through one binding set. Row views must be BindingOwnerListViewItem instances, or
 * the casts fail.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.ViewModel.Widget.List;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.List
{
	public class MassDataListViewAdapter : BindableAdapter
	{
		public MassDataListViewAdapter(Context context, IMvxBindingContext bindingContext) : base(context, bindingContext)
		{
			// The template is set at construction. Its ids must match the five lookups in
			// SetBindingsForItem.
			ItemTemplateId = Resource.Layout.Widget_ListItem_TwoRows;
		}

		protected override void SetBindingsForItem(int position, View view, Object dataObjectViewModel)
		{
			// The cast throws InvalidCastException if the row view does not implement
			// IBindingOwnerView.
			var boundView = (IBindingOwnerView)view;
			// A new context is created on every call, so a reused row view is bound to the current
			// item rather than to the one it showed before.
			boundView.BindingContext = new MvxAndroidBindingContext(Context, null, dataObjectViewModel);
			var caption = view.FindViewById<TextView>(Resource.Id.itemMainText);
			var description = view.FindViewById<TextView>(Resource.Id.itemSecondaryText);
			var arrow = view.FindViewById<ImageView>(Resource.Id.itemArrow);
			var navigationIcon = view.FindViewById<ImageView>(Resource.Id.itemIcon);
			var overlayIcon = view.FindViewById<ImageView>(Resource.Id.itemOverlayIcon);

			// The set is typed to MassDataListItemViewModel, so the property paths below must
			// resolve on the item object passed as dataObjectViewModel.
			var set = ((BindingOwnerListViewItem)view).CreateBindingSet<BindingOwnerListViewItem, MassDataListItemViewModel>();
			
			set.Bind(caption).For(v => v.Text).To(d => d.Caption).OneWay();
			// An empty caption can hide its line through the "VisibilityString" converter, the
			// same way the description does.
			set.Bind(caption).For(v => v.Visibility).To(d => d.Caption).WithConversion("VisibilityString").OneWay();
			set.Bind(caption).For("Strikethrough").To(vm => vm.Deactivated).OneWay();

			set.Bind(description).For(v => v.Text).To(d => d.Description).OneWay();
			set.Bind(description).For(v => v.Visibility).To(d => d.Description).WithConversion("VisibilityString").OneWay();
			set.Bind(description).For("Strikethrough").To(vm => vm.Deactivated).OneWay();
			
			set.Bind(navigationIcon).For("CrossImage").To(vm => vm.Icon).OneWay();
			set.Bind(navigationIcon).For(v => v.Visibility).To(vm => vm.Icon).WithConversion("ImageToVisibility").OneWay();
			
			// One OverlayIcon string serves both as the drawable name and as the visibility
			// source.
			set.Bind(overlayIcon).For("DrawableName").To(vm => vm.OverlayIcon).OneWay();
			set.Bind(overlayIcon).For(v => v.Visibility).To(vm => vm.OverlayIcon).WithConversion("VisibilityString").OneWay();
			
			// The arrow's visibility comes from the boolean NavigatesForward.
			set.Bind(arrow).For(i => i.Visibility).To(item => item.NavigatesForward).WithConversion("Visibility").OneWay();

			set.Apply();
		}
	}
}
