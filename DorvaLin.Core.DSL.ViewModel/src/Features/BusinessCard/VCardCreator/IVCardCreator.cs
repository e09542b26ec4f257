/*
 * Declares asynchronous conversion of a business card to a string.
 */
using System.Threading.Tasks;

namespace DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.VCardCreator
{
    public interface IVCardCreator
    {
        Task<string> CreateAsync(BusinessCard businessCard);
    }
}
