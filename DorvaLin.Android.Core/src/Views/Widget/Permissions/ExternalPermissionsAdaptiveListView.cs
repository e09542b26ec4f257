/*
 * Binds each external permission item to one row of an adaptive list that uses a fixed item
 * layout. CreateBindingsForItem overrides the base list's per-row hook. It looks up the row's two
 * text views and two image views and binds them one-way, so a row only displays its view model and
 * never writes back to it.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions;

namespace DorvaLin.Android.Core.Views.Widget.Permissions {
	/// <summary>
	/// Registers the Java-side class name so Android layout XML can refer to this view by that
	/// name, and the three constructors below are the ones the platform uses to build it from code
	/// or XML.
	/// </summary>
	[Register("dorvaLin.android.core.views.widget.permissions.ExternalPermissionsAdaptiveListView")]
	public class ExternalPermissionsAdaptiveListView : AdaptiveListView<ExternalPermissionItemViewModel> {
		/// <summary>
		/// Layout used for every row; it must contain the four view IDs looked up below, because
		/// FindViewById returns null for a missing ID and the visibility assignment would then
		/// throw.
		/// </summary>
		public override int ItemTemplateId { get; set; } = Resource.Layout.Widget_ListItem_ExternalPermissionItem;

		public ExternalPermissionsAdaptiveListView(Context context) : base(context) {}
		public ExternalPermissionsAdaptiveListView(Context context, IAttributeSet attrs) : base(context, attrs) {}
		public ExternalPermissionsAdaptiveListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) {}

		protected override void CreateBindingsForItem(BindingOwnerListViewItem listItemView, ExternalPermissionItemViewModel listItemViewModel) {
			TextView captionView = listItemView.FindViewById<TextView>(Resource.Id.itemMainText);
			TextView descriptionView = listItemView.FindViewById<TextView>(Resource.Id.itemSecondaryText);
			ImageView iconView = listItemView.FindViewById<ImageView>(Resource.Id.itemIcon);
			ImageView statusIcon = listItemView.FindViewById<ImageView>(Resource.Id.invitationStateIcon);

			// Made visible explicitly, since none of the bindings below control this view's
			// visibility.
			descriptionView.Visibility = global::Android.Views.ViewStates.Visible;


			MvxFluentBindingDescriptionSet<BindingOwnerListViewItem, ExternalPermissionItemViewModel> bindingSet = listItemView.CreateBindingSet<BindingOwnerListViewItem, ExternalPermissionItemViewModel>();
			bindingSet.Bind(captionView).For(view => view.Text).To(vm => vm.Caption).OneWay();
			bindingSet.Bind(descriptionView).For(view => view.Text).To(vm => vm.Description).OneWay();
			// DrawableName is a custom target addressed by string rather than an ImageView
			// property.
			bindingSet.Bind(iconView).For("DrawableName").To(vm => vm.Icon).OneWay();
			bindingSet.Bind(statusIcon).For("DrawableName").To(vm => vm.StatusIcon).OneWay();

			// None of the bindings take effect until Apply.
			bindingSet.Apply();
		}
	}
}
