/*
 * Declares asynchronous creation of a business card from an address data object and options,
 * cancellable through an optional token.
 */
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data;

namespace DorvaLin.Core.DSL.ViewModel.Features.BusinessCard
{
    public interface IBusinessCardFactory
    {
        Task<BusinessCard> CreateAsync(
            ICoreDataObject addressCoreDataObject,
            BusinessCardCreationOptions options,
            CancellationToken cancellationToken = default(CancellationToken));
    }
}
