/*
 * Edit-mode view for one role's group of links: a caption above an adaptive list. The constructor
 * inflates its layout into itself and finds the caption and the list. SetBindings binds the view's
 * visibility, the list items and the caption. Unlike the view-mode counterpart, it binds no item
 * click and no radial menu command.
 */
using System.Linq.Expressions;
using Android.Content;
using Android.Views;
using Android.Widget;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Widget.List;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.LinkListGroupedByRoles;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using Object = System.Object;

namespace  DorvaLin.Android.Core.Views.Widget.LinkListGroupedByRoles {
	[WidgetViewFor(typeof(LinkListByRoleViewModel), FormState.Edit)]
	public class LinkListByRoleEditView : BindingOwnerLinearLayout, IBindingOwnerWidgetView {
		private readonly TextView _caption;
		private readonly LinkListByRoleEditAdaptiveListView _listView;

		public LinkListByRoleEditView(Context context) : base(context) {
			// -1 and -2 are match-parent width and wrap-content height, so the view fills its
			// parent's width and is as tall as its content.
			this.LayoutParameters = new LayoutParams(-1, -2);
			// Because this view is passed as the root, the inflated content is attached to it. The
			// lookups below therefore find the view's own children.
			var root = View.Inflate(Context, Resource.Layout.Widget_LinkListByRoleView_Edit, this);

			_caption = root.FindViewById<TextView>(Resource.Id.roleCaption);
			_listView = root.FindViewById<LinkListByRoleEditAdaptiveListView>(Resource.Id.listView);
		}

		public void SetBindings(WidgetViewModel viewModel) {
			#region Binding

			BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);

			var bindingSet = this.CreateBindingSet<LinkListByRoleEditView, LinkListByRoleViewModel>();

			bindingSet.Bind(this)
				.For(view => view.Visibility)
				.To(vm => vm.Visibility)
				.WithConversion("Visibility")
				.OneWay();

			// No mode is given, so the binding library's default mode applies.
			bindingSet.Bind(_listView)
				.For(listView => listView.ItemsSource)
				.To(vm => vm.Items);

			// OneTime sets the text once, when Apply runs. Later changes to Caption do not update
			// the text, but the visibility binding below still reacts to them.
			bindingSet.Bind(_caption)
				.For(view => view.Text)
				.To(vm => vm.Caption)
				.OneTime();

			// The same Caption string drives visibility through the "VisibilityString" converter.
			bindingSet.Bind(_caption)
				.For(c => c.Visibility)
				.To(vm => vm.Caption)
				.WithConversion("VisibilityString");

			bindingSet.Apply();
			#endregion
		}
	}
}
