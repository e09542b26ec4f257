/*
 * Shows the external permissions of an ExternalPermissionListReadViewModel as a read-only list.
 * SetBindings creates a binding context and binds visibility and the Items collection as the item
 * source. Each row is built from the ItemTemplateId layout, and CreateBindingsForItem binds its
 * caption, description, icon and invitation status icon from an
 * ExternalPermissionListItemViewModel.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.External.Lists;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Core.Framework.Widget.View;
using IMvxBindingContext = Cirrious.MvvmCross.Binding.BindingContext.IMvxBindingContext;

namespace DorvaLin.Android.Core.Views.Widget.Permissions.External.Lists
{
	[DorvaLin.Core.Framework.Widget.View.WidgetViewFor(typeof(ExternalPermissionListReadViewModel), DorvaLin.Core.DSL.Model.Form.FormState.Read)]
	[global::Android.Runtime.Register("dorvaLin.android.core.views.widget.permissions.external.lists.ExternalPermissionListReadView")]
	public class ExternalPermissionListReadView : AdaptiveListView<ExternalPermissionListItemViewModel>, IBindingOwnerWidgetView
	{
		public static readonly int LayoutId = Resource.Layout.Widget_Permissions_External_List_Read;

		public IMvxBindingContext BindingContext { get; set; }

		public LayoutInflater LayoutInflater => LayoutInflater.From(Context);

		/// <summary>
		/// The row layout must contain itemMainText, itemSecondaryText, itemIcon and
		/// invitationStateIcon; the secondary text is used below without a null check.
		/// </summary>
		public override int ItemTemplateId { get; set; } = Resource.Layout.Widget_ListItem_ExternalPermissionItem;

		public ExternalPermissionListReadView(Context context) : base(context)
		{
		}

		public ExternalPermissionListReadView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public ExternalPermissionListReadView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
		}

		public void SetBindings(DorvaLin.Core.Framework.Widget.WidgetViewModel viewModel)
		{
			// A new context on each call, built around the given view model.
			BindingContext = new MvxBindingContext(viewModel);

			var bindingSet = this.CreateBindingSet<ExternalPermissionListReadView, ExternalPermissionListReadViewModel>();

			bindingSet.Bind(this)
				.For(view => view.Visibility)
				.To(vm => vm.Visibility)
				.WithConversion("Visibility")
				.OneWay();

			bindingSet.Bind(this)
				.For(view => view.ItemsSource)
				.To(vm => vm.Items)
				.OneWay();

			bindingSet.Apply();
		}

		protected override void CreateBindingsForItem(BindingOwnerListViewItem listItemView, ExternalPermissionListItemViewModel listItemViewModel)
		{
			var mainTextView = listItemView.FindViewById<TextView>(Resource.Id.itemMainText);
			var secondTextView = listItemView.FindViewById<TextView>(Resource.Id.itemSecondaryText);
			var itemIconView = listItemView.FindViewById<ImageView>(Resource.Id.itemIcon);
			var itemstateIconView = listItemView.FindViewById<ImageView>(Resource.Id.invitationStateIcon);

			// The secondary text is made visible here, since the bindings below only set its text.
			secondTextView.Visibility = ViewStates.Visible;

			// The set is created on the row view, so these bindings take their source from the
			// row's data context, not from the list's view model.
			var bindingSet = listItemView.CreateBindingSet<BindingOwnerListViewItem, ExternalPermissionListItemViewModel>();

			bindingSet.Bind(mainTextView)
				.For(view => view.Text)
				.To(vm => vm.Caption)
				.OneWay();

			bindingSet.Bind(secondTextView)
				.For(view => view.Text)
				.To(vm => vm.Description)
				.OneWay();

			// The item icon is bound as an image through the CrossImage target, while the status
			// icon below is set by drawable name.
			bindingSet.Bind(itemIconView)
				.For("CrossImage")
				.To(vm => vm.Icon)
				.OneWay();

			bindingSet.Bind(itemstateIconView)
				.For("DrawableName")
				.To(vm => vm.InvitationStatusIcon)
				.OneWay();

			bindingSet.Apply();
		}
	}
}
