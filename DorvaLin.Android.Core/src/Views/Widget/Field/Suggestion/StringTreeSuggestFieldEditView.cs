/*
 * Edit-mode view for a string tree suggestion field: it reuses the base label-and-value layout
 * and, after the base class's extra bindings, makes tapping the value area run the view model's
 * OnClickCommand.
 */
using Android.Content;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using Java.IO;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Android.Core.Views.Widget.Field.Edit;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.StringTreeSuggest;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Field.Suggestion
{
	[WidgetViewFor(typeof(StringTreeSuggestFieldViewModel), FormState.Edit)]
	public class StringTreeSuggestFieldEditView : BaseLabelAndValueFieldEditView<StringTreeSuggestFieldViewModel>
	{
		public StringTreeSuggestFieldEditView(Context context) : base(context)
		{
		}

		protected override void AdditionalBindings(MvxFluentBindingDescriptionSet<BaseFieldEditView, StringTreeSuggestFieldViewModel> set)
		{
			// The base bindings are applied first, and this override only adds the click binding
			// on top of them.
			base.AdditionalBindings(set);
			set.Bind(ValueLabelContainerView).For(v => v.ClickCommand).To(vm => vm.OnClickCommand).OneWay();
		}
	}
}
