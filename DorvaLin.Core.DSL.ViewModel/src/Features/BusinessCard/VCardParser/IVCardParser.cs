/*
 * Declares asynchronous parsing of a vCard string into a business-card data object.
 */
using System.Threading.Tasks;

namespace DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.VCardParser
{
    public interface IVCardParser
    {
        Task<BusinessCardDataObject> ParseVCardFromStringAsync(string vCardStringRepresentation);
    }
}
