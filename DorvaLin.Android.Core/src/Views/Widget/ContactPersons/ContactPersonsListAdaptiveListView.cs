/*
 * Adaptive list for contact-person entries that uses a two-row item template.
 * CreateBindingsForItem binds each row's main text, description, arrow, icon and enabled state to
 * that row's view model. Each visible part also has a visibility binding through a named
 * converter.
 */
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.ViewModel.Widget.List;
using Cirrious.MvvmCross.Binding.BindingContext;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace DorvaLin.Android.Core.Views.Widget.ContactPersons
{
	[Register("dorvaLin.android.core.views.widget.contactpersonslist.ContactPersonsListAdaptiveListView")]
	public class ContactPersonsListAdaptiveListView : AdaptiveListView<MassDataListItemViewModel>
	{
		public override int ItemTemplateId { get; set; } = Resource.Layout.Widget_ListItem_TwoRows;

		public ContactPersonsListAdaptiveListView(global::Android.Content.Context context, IAttributeSet attrs) 
			: base(context, attrs)
		{ }

		protected override void CreateBindingsForItem(BindingOwnerListViewItem view, MassDataListItemViewModel viewModel)
		{
			var textItemCaption = view.FindViewById<TextView>(Resource.Id.itemMainText);
			var textItemDescription = view.FindViewById<TextView>(Resource.Id.itemSecondaryText);
			var arrow = view.FindViewById<ImageView>(Resource.Id.itemArrow);
			var icon = view.FindViewById<ImageView>(Resource.Id.itemIcon);

			// The set is typed to ContactPersonsListItemViewModel, although the method receives a
			// MassDataListItemViewModel; the lambdas only name property paths, which MvvmCross
			// resolves against the row's data context at run time.
			var bindingSet = view.CreateBindingSet<BindingOwnerListViewItem, DorvaLin.Core.DSL.ViewModel.Widget.ContactPersonList.ContactPersonsListItemViewModel>();

			//MainText & Visibility
			bindingSet.Bind(textItemCaption)
					.For(v => v.Text)
					.To(contactPersonsItem => contactPersonsItem.Caption)
					.OneWay();
			bindingSet.Bind(textItemCaption)
					  .For(v => v.Visibility)
					  .To(vm => vm.Caption)
					  .WithConversion("VisibilityString", null)
					  .OneWay();

			//Description 
			bindingSet.Bind(textItemDescription)
					.For(v => v.Text)
					.To(contactPersonsItem => contactPersonsItem.Description)
					.OneWay();

			// This visibility binding, and the ones on the arrow and the row's Enabled, omit
			// OneWay, so they use the binding's default mode.
			bindingSet.Bind(textItemDescription)
					  .For(v => v.Visibility)
					  .To(d => d.Description)
					  .WithConversion("VisibilityString", null);

			// IsNavigatable drives both the arrow's visibility here and the row's Enabled state at
			// the end, so the two change together.
			bindingSet.Bind(arrow)
					.For(i => i.Visibility)
					.To(vm => vm.IsNavigatable)
					.WithConversion("Visibility");

			//Icon
			bindingSet.Bind(icon)
				.For("CrossImage")
				.To(vm => vm.Icon)
				.OneWay();

			bindingSet.Bind(icon)
				.For(v => v.Visibility)
				.To(vm => vm.Icon)
				.WithConversion("ImageToVisibility")
				.OneWay();

			//Selection
			bindingSet.Bind(view)
					  .For(v => v.Enabled)
					  .To(vm => vm.IsNavigatable);

			bindingSet.Apply();
		}
	}
}
