/*
 * Declares a synchronous step turning a vCard string into VCardLines.
 */
namespace DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.VCardParser
{
    public interface IVCardPreprocessor
    {
        VCardLines Preprocess(string vcardString);
    }
}
