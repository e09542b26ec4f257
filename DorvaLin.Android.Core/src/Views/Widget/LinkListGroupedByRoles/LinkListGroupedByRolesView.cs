/*
 * Container for links grouped by role. It has a caption, an add button and a section container
 * that receives the per-role child views. SetBindings binds visibility and caption, and binds the
 * add button's visibility, image and click command to the view model. SetChildren places the
 * already-built child views, whose own bindings are set separately, into the section container in
 * the order given. Here the caption is bound one-way, so it follows later changes, unlike the
 * one-time caption in the per-role views.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.LinkListGroupedByRoles;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using Object = System.Object;

namespace DorvaLin.Android.Core.Views.Widget.LinkListGroupedByRoles {
	[WidgetViewFor(typeof(LinkListGroupedByRolesViewModel), FormState.View)]
	public class LinkListGroupedByRolesView : BindingOwnerRelativeLayout, IBindingOwnerWidgetView, IChildOwnerWidgetView {
		private readonly TextView _caption;
		private readonly LinearLayout _container;
		private readonly ImageView _addButton;
		/// <summary>
		/// The style attribute is passed as the default style, so the theme's value for it gives
		/// this view its default look.
		/// </summary>
		public LinkListGroupedByRolesView(Context context) : base(context, null, Resource.Attribute.LinkListGroupedByRolesStyleAttribute) {
			var root = View.Inflate(Context, Resource.Layout.Widget_LinkListGroupedByRoles, this);

			_caption = root.FindViewById<TextView>(Resource.Id.caption);
			_container = root.FindViewById<LinearLayout>(Resource.Id.linkListSectionContainer);
			_addButton = root.FindViewById<ImageView>(Resource.Id.linkListAdd);
		}

		public void SetBindings(WidgetViewModel viewModel) {
			#region Binding

			BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);

			var bindingSet = this.CreateBindingSet<LinkListGroupedByRolesView, LinkListGroupedByRolesViewModel>();

			bindingSet.Bind(this)
				.For(view => view.Visibility)
				.To(vm => vm.Visibility)
				.WithConversion("Visibility")
				.OneWay();

			bindingSet.Bind(_caption)
				.For(view => view.Text)
				.To(vm => vm.Caption)
				.OneWay();

			// Three bindings drive the add button: its visibility, its image through the
			// string-named "CrossImage" target, and its click through AddIconCommand.
			bindingSet.Bind(_addButton)
				.For(view => view.Visibility)
				.To(vm => vm.AddIconVisible)
				.WithConversion("Visibility")
				.OneWay();

			bindingSet.Bind(_addButton)
				.For("CrossImage")
				.To(vm => vm.AddIcon)
				.OneWay();

			bindingSet.Bind(_addButton)
				.For("Click")
				.To(vm => vm.AddIconCommand)
				.OneWay();

			bindingSet.Apply();
			#endregion


		}

		/// <summary>
		/// Each child's platform view is appended to the section container in the order given.
		/// Existing children are not removed first.
		/// </summary>
		public void SetChildren(IEnumerable<ICrossWidgetView<View>> children) {
			children.Select(child => child.PlatformView).ToList().ForEach(c => _container.AddView(c));
		}
	}
}
