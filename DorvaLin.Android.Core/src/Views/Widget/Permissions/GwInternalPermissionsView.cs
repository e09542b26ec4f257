/*
 * Shows a caption above a container that holds the child widget views for internal permissions.
 * The constructor inflates the layout into this view and keeps references to the caption and the
 * container. SetBindings then creates the binding context on a view model and binds the caption
 * and the visibility. SetChildren appends each child's platform view in the order given and never
 * removes anything, so a second call adds to the views already there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Permissions {
	[WidgetViewFor(typeof(GwInternalPermissionsViewModel))]
	public class GwInternalPermissionsView : BindingOwnerRelativeLayout, IBindingOwnerWidgetView, IChildOwnerWidgetView {
		/// <summary>
		/// Protected so subclasses such as the edit view can bind it.
		/// </summary>
		protected readonly TextView Caption;
		private readonly LinearLayout _container;

		/// <summary>
		/// The style attribute is passed as defStyleAttr, so the theme value for it supplies
		/// default styling.
		/// </summary>
		public GwInternalPermissionsView(Context context) : base(context, null, Resource.Attribute.GwInternalPermissionsStyleAttribute) {
			// With this view as root, the layout is attached here and the lookups below search the
			// inflated children.
			View inflatedView = Inflate(Context, Resource.Layout.Widget_Permissions_PermissionOwnersEdit, this);

			Caption = inflatedView.FindViewById<TextView>(Resource.Id.permissionsCaption);
			_container = inflatedView.FindViewById<LinearLayout>(Resource.Id.permissionsContainer);
		}

		public virtual void SetBindings(WidgetViewModel viewModel) {
			BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);

			MvxFluentBindingDescriptionSet<GwInternalPermissionsView, GwInternalPermissionsViewModel> bindingSet = this.CreateBindingSet<GwInternalPermissionsView, GwInternalPermissionsViewModel>();

			bindingSet.Bind(Caption).For("TranslationText").To(vm => vm.Caption).OneTime();
			// The "Visibility" converter turns the view model value into a ViewStates value for
			// this view.
			bindingSet.Bind(this).For(view => view.Visibility).To(vm => vm.Visibility).WithConversion("Visibility").OneWay();

			bindingSet.Apply();
		}

		public void SetChildren(IEnumerable<ICrossWidgetView<View>> children) {
			// Each child contributes its PlatformView, which is added at the end of the container.
			foreach (View view in children.Select(child => child.PlatformView)) {
				_container.AddView(view);
			}
		}
	}
}
