/*
 * Declares creation of an address data object from a business card, with an optional command id,
 * an optional initialization-parameter configurator and a flag to skip company assignment.
 */
using System;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;

namespace DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.AddressCreation
{
    public interface IBusinessCardAddressCreationService
    {
        Task<ICoreDataObject> CreateAddressAsync(
            BusinessCardDataObject businessCardDataObject,
            string newCommandId = null,
            Action<DataObjectInitializationParametersBuilder> newAddressInitializationParametersConfigurator = null,
            bool skipCompanyAssignment = false);
    }
}
