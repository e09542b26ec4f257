/*
 * Picks how text fields are shown: plain inline, plain preview or formatted preview.
 */
namespace DorvaLin.Core.DSL.ViewModel.Widget.Field
{
    public enum TextFieldDisplayType
    {
        PlainInline,
        PlainPreview,
        FormattedPreview
    }
}
