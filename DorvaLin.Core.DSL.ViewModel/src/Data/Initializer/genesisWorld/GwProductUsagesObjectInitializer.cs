/*
 * Initializes a new product-usage object when it is created under a service agreement. It
 * implements IDataObjectInitializer directly, so no base defaults apply. It checks the direct
 * ancestor among the initialization parameters, and when that ancestor is a service agreement it
 * links the product usage to it. It then follows the agreement's customer link and points the
 * product usage's customer link at the same customer. Each step is awaited in order, and any null
 * link value, link or target ends that step quietly.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Data.Linking;
using DorvaLin.Core.Framework.Data.ValueType;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Initializer.genesisWorld
{
    public class GwProductUsagesObjectInitializer : IDataObjectInitializer
    {
        /// <summary>
        /// This is the only public entry point. It just forwards the ancestor collection and awaits
        /// the result.
        /// </summary>
        public async Task InitializeDataObjectAsync(
            ICoreDataObject coreDataObject, IDataObjectInitializationParameters initializationParameters)
        {
            await SetDefaultValuesFor(coreDataObject, initializationParameters.AncestorDataObjects);
        }

        /// <summary>
        /// When there are no ancestors, or the direct ancestor is of some other type, nothing is
        /// set.
        /// </summary>
        private async Task SetDefaultValuesFor(
            ICoreDataObject coreDataObject, IAncestorCoreDataObjectCollection ancestorCoreDataObjectCollection)
        {
            // immediately transfer service agreement link object
            if (ancestorCoreDataObjectCollection.HasAncestors
                && ancestorCoreDataObjectCollection.DirectAncestor.ObjectTypeName == ObjectTypeNames.ServiceAgreement)
            {
                var dataObject = ancestorCoreDataObjectCollection.DirectAncestor;
                await TransferServiceAgreementLink(coreDataObject, dataObject);
            }
        }

        /// <summary>
        /// The two transfers are independent. A missing agreement link field on the product usage
        /// does not stop the customer link from being copied.
        /// </summary>
        private async Task TransferServiceAgreementLink(
            ICoreDataObject productUsageDataObject, ICoreDataObject serviceAgreementDataObject)
        {
            // GetValue returns null when the field holds no ILinkValue, and in that case the
            // agreement link is skipped.
            var productUsageServiceAgreementLink =
                productUsageDataObject[FieldNames.ProductUsage.ServiceAgreementLink].GetValue<ILinkValue>();
            if (productUsageServiceAgreementLink != null)
            {
                await productUsageServiceAgreementLink.SetLinkTargetAsync(serviceAgreementDataObject);
            }

            // The customer is found through three awaited steps (link value, then link, then
            // target object). A null at any step leaves the product usage's customer link
            // untouched.
            var serviceAgreementCustomerLink =
                serviceAgreementDataObject[FieldNames.ServiceAgreement.CustomerLink].GetValue<ILinkValue>();
            if (serviceAgreementCustomerLink != null)
            {
                ICoreLink link = await serviceAgreementCustomerLink.GetLinkAsync();
                if (link != null)
                {
                    ICoreDataObject customerDataObject = await link.GetTargetCoreDataObjectAsync();
                    if (customerDataObject != null)
                    {
                        // Even when a customer is found, it is written only if the product usage
                        // has a customer link field holding an ILinkValue.
                        var productUsageCustomerLink =
                            productUsageDataObject[FieldNames.ProductUsage.CustomerLink].GetValue<ILinkValue>();
                        if (productUsageCustomerLink != null)
                        {
                            await productUsageCustomerLink.SetLinkTargetAsync(customerDataObject);
                        }
                    }
                }
            }
        }
    }
}
