/*
 * Chooses the concrete edit view class for a text field by its display type. A view model that is
 * not a TextFieldViewModel gives a null DisplayType, and that case returns null, as does any
 * display type not listed here.
 */
using System;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Field.Edit
{
    [WidgetViewTypeSelector(typeof(TextFieldViewModel), FormState.Edit, FormStyle.Default)]
    public class TextFieldEditViewTypeSelector: IWidgetViewTypeSelector
    {
        public Type SelectViewType(WidgetViewModel widgetViewModel)
        {
            switch ((widgetViewModel as TextFieldViewModel)?.DisplayType)
            {
                case TextFieldDisplayType.PlainInline:
                    return typeof(PlainInlineTextFieldEditView);
                case TextFieldDisplayType.PlainPreview:
                    return typeof(PlainPreviewTextFieldEditView);
                case TextFieldDisplayType.FormattedPreview:
                    return typeof(FormattedPreviewTextFieldEditView);
                default:
                    return null;
            }
        }
    }
}
