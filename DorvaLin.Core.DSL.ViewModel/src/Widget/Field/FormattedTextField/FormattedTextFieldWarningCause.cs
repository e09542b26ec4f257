/*
 * Lists the warning causes of a formatted text field; None means no warning.
 */
namespace DorvaLin.Core.DSL.ViewModel.Widget.Field.FormattedTextField
{
    public enum FormattedTextFieldWarningCause
    {
         LoadingFailed,
         SizeTooLarge,
         None
    }
}
