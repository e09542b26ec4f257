/*
 * Picks the read view class for a text field from the view model's display type, returning a type
 * rather than an instance.
 */
using System;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.Framework.Widget.View;

namespace DorvaLin.Android.Core.Views.Widget.Field.Read
{
    /// <summary>
    /// The attribute ties this selector to text field view models.
    /// </summary>
    [WidgetViewTypeSelector(typeof(TextFieldViewModel))]
    public class TextFieldReadViewTypeSelector : IWidgetViewTypeSelector
    {
        public Type SelectViewType(DorvaLin.Core.Framework.Widget.WidgetViewModel widgetViewModel)
        {
            // A view model of another type, or a display type with no case below, returns null.
            switch (((widgetViewModel as TextFieldViewModel)?.DisplayType))
            {
                case TextFieldDisplayType.PlainInline:
                    return typeof(PlainInlineTextFieldReadView);

                // This display type gets the view that caps the text at a number of rows and adds
                // a "show all" button.
                case TextFieldDisplayType.PlainPreview:
                    return typeof(PlainPreviewTextFieldReadView);

                case TextFieldDisplayType.FormattedPreview:
                    return typeof(FormattedPreviewTextFieldReadView);
            }

            return null;
        }
    }
}
