/*
 * Edit-mode view for a single-value suggestion field: it keeps the base label-and-value layout and
 * makes tapping the value area run ShowSuggestionSelectorCommand. SuggestedFieldViewTypeSelector
 * returns this type in edit mode when MultiSelect is false.
 */
using Android.Content;
using Android.Flexbox;
using Android.Views;
using Cirrious.MvvmCross.Binding.BindingContext;
using DorvaLin.Android.Core.Util;
using DorvaLin.Android.Core.Views.Widget.Field.Read;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using DorvaLin.Android.Core.Views.Bindable;
using DorvaLin.Android.Core.Views.Custom;
using DorvaLin.Android.Core.Views.Widget.Field.Edit;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.StringTreeSuggest;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.Suggestion;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions.ForeignEdit;

namespace DorvaLin.Android.Core.Views.Widget.Field.Suggestion
{
    [WidgetViewFor(typeof(ForeignEditPermissionFieldViewModel), FormState.Edit)]
    public class SuggestedFieldEditView : BaseLabelAndValueFieldEditView<SuggestedFieldViewModel>
    {
        public SuggestedFieldEditView(Context context) : base(context)
        {
        }

        protected override void AdditionalBindings(MvxFluentBindingDescriptionSet<BaseFieldEditView, SuggestedFieldViewModel> set)
        {
            // base.AdditionalBindings is not called here, so this click binding is the only extra
            // binding this override adds.
            set.Bind(ValueLabelContainerView).For(v => v.ClickCommand).To(vm => vm.ShowSuggestionSelectorCommand).OneWay();
        }
    }
}
