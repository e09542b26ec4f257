/*
 * Recycler list of target roles. Each row is inflated from the suggestion list item layout and
 * shows the role's caption. The base list calls CreateItemView to build a row and
 * CreateItemBindings to bind that row's text to a LinkListTargetRole.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Binding.BindingContext;
using Android.Runtime;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.DSL.ViewModel.Widget.LinkListGroupedByRoles;
using Object = System.Object;

namespace  DorvaLin.Android.Core.Views.Widget.LinkListGroupedByRoles {
	/// <summary>
	/// Gives the class a fixed Java name, so layout files can reference it by that name.
	/// </summary>
	[Register("dorvaLin.android.core.views.widget.linklistgroupedbyroles.LinkListTargetRoleSelectorListView")]
	public class LinkListTargetRoleSelectorListView : BindableRecyclerView<BindingOwnerRecyclerItemView> {
		private LayoutInflater _layoutInflater;

		public LinkListTargetRoleSelectorListView(Context context) : base(context) {
			// Every constructor calls Setup, so the inflater is ready whether the list is built in
			// code or from XML attributes.
			Setup();
		}

		public LinkListTargetRoleSelectorListView(Context context, IAttributeSet attrs) : base(context, attrs) {
			Setup();
		}

		public LinkListTargetRoleSelectorListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) {
			Setup();
		}

		private void Setup() {
			_layoutInflater = LayoutInflater.From(Context);
		}

		protected override BindingOwnerRecyclerItemView CreateItemView() {
			// Rows are not attached to the list (false), so the recycler can add them itself. The
			// "as" cast gives null if the layout's root is not a BindingOwnerRecyclerItemView.
			return _layoutInflater.Inflate(Resource.Layout.Widget_Field_SuggestionListItem, this, false) as BindingOwnerRecyclerItemView;
		}

		protected override void CreateItemBindings(BindingOwnerRecyclerItemView itemView) {
			var itemMainText = itemView.FindViewById<TextView>(Resource.Id.itemMainText);
			// Each row's data context is treated as a LinkListTargetRole, and its Caption fills
			// the main text.
			var bindingSet = itemView.CreateBindingSet<BindingOwnerRecyclerItemView, LinkListTargetRole>();
			bindingSet.Bind(itemMainText)
				.For(view => view.Text)
				.To(vm => vm.Caption)
				.OneWay();

			bindingSet.Apply();
		}
	}
}
