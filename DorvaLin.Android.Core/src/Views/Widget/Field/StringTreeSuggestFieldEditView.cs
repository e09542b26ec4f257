/*
 * Provides the edit view for tree-suggest string fields. It keeps the base label-and-value
 * bindings and makes a tap on the value container run the view model's click command.
 */
using Android.Content;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.StringTreeSuggest;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Field
{
    [WidgetViewFor(typeof(StringTreeSuggestFieldViewModel), FormState.Edit)]
    public class StringTreeSuggestFieldEditView : BaseLabelAndValueFieldEditView<string, StringTreeSuggestFieldViewModel>
    {
        public StringTreeSuggestFieldEditView(Context context) : base(context)
        {
        }

        protected override void AdditionalBindings(MvxFluentBindingDescriptionSet<BaseFieldView, StringTreeSuggestFieldViewModel> set)
        {
            // Calling the base first keeps its bindings in place before the click binding is
            // added.
            base.AdditionalBindings(set);
            set.Bind<FieldValueAndLabelContainer>(ValueLabelContainerView)
                .For(v => v.ClickCommand)
                .To(vm => vm.OnClickCommand)
                .OneWay();
        }
    }
}
