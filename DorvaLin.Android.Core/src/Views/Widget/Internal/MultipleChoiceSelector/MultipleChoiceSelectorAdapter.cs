/*
 * An adapter for multiple-choice rows. It inflates each row from the selector item layout, then
 * hands the row's data context to the row view, which builds its own bindings.
 */
using Android.Content;
using Android.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Views.Bindable;

namespace DorvaLin.Android.Core.Views.Widget.Internal.MultipleChoiceSelector
{
	public class MultipleChoiceSelectorAdapter : BindableAdapter
	{
		public MultipleChoiceSelectorAdapter(Context context, IMvxBindingContext bindingContext) : base(context, bindingContext)
		{
			ItemTemplateId = Resource.Layout.Widget_Internal_MultipleChoiceSelectorItem;
		}

		protected override void SetBindingsForItem(int position, View view, object itemDataContext)
		{
			// The cast throws InvalidCastException unless the root of the item template is a
			// MultipleChoiceSelectorListItemView.
			var multipleChoiceSelectorListItemView = (MultipleChoiceSelectorListItemView)view;
			multipleChoiceSelectorListItemView.SetBindings(itemDataContext);
		}
	}
}
