/*
 * Declares the step that turns a raw vCard string into VCardLines.
 */
namespace DorvaLin.Core.DSL.ViewModel.VCard
{
    public interface IVCardPreprocessor
    {
        VCardLines Preprocess(string vcardString);
    }
}
