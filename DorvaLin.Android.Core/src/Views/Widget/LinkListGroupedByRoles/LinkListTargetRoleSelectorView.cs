/*
 * Lets the user pick a target role from a list. The view is marked for inflation, with its layout
 * resource given by LayoutId, and its constructors do no setup. SetBindings finds the list inside
 * the inflated content, then binds the view model's roles as items and its OnRoleSelected command
 * as the list's item selection command. Choosing a row therefore goes straight to that command.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.LinkListGroupedByRoles;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using Object = System.Object;

namespace DorvaLin.Android.Core.Views.Widget.LinkListGroupedByRoles {
	[WidgetViewFor(typeof(LinkListTargetRoleSelectorViewModel), FormState.View), InflateWidgetView]
	[Register("dorvaLin.android.core.views.widget.linklistgroupedbyroles.LinkListTargetRoleSelectorView")]
	public class LinkListTargetRoleSelectorView :  BindingOwnerLinearLayout, IBindingOwnerWidgetView, IScrollableWidgetView {

		public static readonly int LayoutId = Resource.Layout.Widget_LinkListTargetRoleSelector;
		/// <summary>
		/// Assigned in SetBindings, not in a constructor, so it stays null until bindings are set.
		/// </summary>
		private LinkListTargetRoleSelectorListView _suggestionListView;

		public LinkListTargetRoleSelectorView(Context context) : base(context) {
		}

		public LinkListTargetRoleSelectorView(Context context, IAttributeSet attrs) : base(context, attrs) {
		}

		public LinkListTargetRoleSelectorView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) {
		}

		public void SetBindings(WidgetViewModel viewModel) {
			// Null is passed where the other views pass themselves, so this context gets no layout
			// inflater holder from this view.
			BindingContext = new MvxAndroidBindingContext(Context, null, viewModel);

			// The lookup happens here because the constructors inflate nothing, so the inflated
			// content must already be present when SetBindings runs.
			_suggestionListView = FindViewById<LinkListTargetRoleSelectorListView>(Resource.Id.attributeList);

			#region Binding

			var bindingSet = this.CreateBindingSet<LinkListTargetRoleSelectorView, LinkListTargetRoleSelectorViewModel>();

			bindingSet.Bind(_suggestionListView)
				.For(view => view.ItemsSource)
				.To(vm => vm.Roles)
				.OneWay();

			// Tapping a role runs OnRoleSelected through the list's selection command.
			bindingSet.Bind(_suggestionListView)
				.For(view => view.ItemSelectedCommand)
				.To(vm => vm.OnRoleSelected)
				.OneWay();
			

			bindingSet.Apply();
			#endregion

		}

	}
}
