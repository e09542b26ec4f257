/*
 * View-mode view for one role's group of links: a caption above a mass-data adaptive list. The
 * constructor inflates its layout into itself and finds the caption and the list. SetBindings
 * binds visibility, the list items, item taps, a radial menu command and the caption. The list
 * bindings are what let a user open an item or bring up the menu from it.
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

namespace DorvaLin.Android.Core.Views.Widget.LinkListGroupedByRoles {
	[WidgetViewFor(typeof(LinkListByRoleViewModel), FormState.View)]
	public class LinkListByRoleView : BindingOwnerLinearLayout, IBindingOwnerWidgetView {
		private readonly TextView _caption;
		private readonly MassDataAdaptiveListView _listView;
		public LinkListByRoleView(Context context) : base(context) {
			// -1 and -2 are match-parent width and wrap-content height.
			this.LayoutParameters = new LayoutParams(-1, -2);
			// Because this view is passed as the root, the inflated children become its own, and
			// FindViewById on root finds them.
			var root = View.Inflate(Context, Resource.Layout.Widget_LinkListByRoleView, this);

			_caption = root.FindViewById<TextView>(Resource.Id.roleCaption);
			_listView = root.FindViewById<MassDataAdaptiveListView>(Resource.Id.listView);
		}

		public void SetBindings(WidgetViewModel viewModel) {
			#region Binding

			BindingContext = new MvxAndroidBindingContext(Context, this, viewModel);

			var bindingSet = this.CreateBindingSet<LinkListByRoleView, LinkListByRoleViewModel>();

			bindingSet.Bind(this)
				.For(view => view.Visibility)
				.To(vm => vm.Visibility)
				.WithConversion("Visibility")
				.OneWay();

			bindingSet.Bind(_listView)
				.For(listView => listView.ItemsSource)
				.To(vm => vm.Items);

			// A tap on a list item runs the view model's ItemSelected command.
			bindingSet.Bind(_listView)
				.For(l => l.ItemClick)
				.To(vm => vm.ItemSelected);

			// The target is given as a string, so a wrong name is not caught by the compiler.
			bindingSet.Bind(_listView)
				.For("RadialMenuOnList")
				.To(vm => vm.OpenRadialMenuCommand)
				.OneWay();

			// OneTime: the text is fixed when Apply runs, while the visibility binding below
			// follows later Caption changes.
			bindingSet.Bind(_caption)
				.For(view => view.Text)
				.To(vm => vm.Caption)
				.OneTime();

			// The caption's visibility comes from the Caption string through the
			// "VisibilityString" converter.
			bindingSet.Bind(_caption)
				.For(c => c.Visibility)
				.To(vm => vm.Caption)
				.WithConversion("VisibilityString");

			bindingSet.Apply();
			#endregion
		}
	}
}
