/*
 * Picks the Android view type for a suggested field from its mode and its MultiSelect flag. It
 * returns null when the view model is not a SuggestedFieldViewModel or when the mode is neither
 * Read nor Edit.
 */
using DorvaLin.Android.Core.Views.Widget.Field.Read;
using System;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.StringTreeSuggest;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.Suggestion;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Field.Suggestion
{
    [WidgetViewTypeSelector(typeof(SuggestedFieldViewModel),FormState.Read)]
    public class SuggestedFieldViewTypeSelector : IWidgetViewTypeSelector
    {
        public Type SelectViewType(WidgetViewModel widgetViewModel)
        {
            if (!(widgetViewModel is SuggestedFieldViewModel viewModel))
            {
                return null;
            }

            // The switch reads Mode from the view model itself, not the FormState given in the
            // attribute.
            switch (widgetViewModel.Mode)
            {
                case FormState.Read:
                    // Example: a read-mode field with MultiSelect true gets
                    // SuggestedMultiStringFieldView; with false it gets the generic
                    // FieldDisplayValueView.
                    return viewModel.MultiSelect ? typeof(SuggestedMultiStringFieldView) : typeof(FieldDisplayValueView);
                case FormState.Edit:
                    return viewModel.MultiSelect ? typeof(SuggestedMultiStringFieldEditView) : typeof(SuggestedFieldEditView);
                default:
                    return null;
            }
        }
    }
}
