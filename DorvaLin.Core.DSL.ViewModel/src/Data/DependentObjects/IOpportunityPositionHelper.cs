/*
 * Operations on opportunity positions, dependent objects of an opportunity: creating positions,
 * position groups and product-based templates, applying or resetting product values, reconciling
 * currency between a position and its opportunity, and recalculating prices. Recalculation
 * receives the changed field and its previous value, and a separate recalculation data object can
 * be created and filled from a position. Tree creation comes from IPositionHelper typed to
 * IOpportunityPositionTree.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.DependentObjects
{
    public interface IOpportunityPositionHelper : IPositionHelper<IOpportunityPositionTree>
    {
        IDependentCoreDataObject CreateNewPosition(ICoreDataObject opportunityCoreDataObject);
        IDependentCoreDataObject CreateNewPositionGroup(ICoreDataObject opportunityCoreDataObject);
        IDependentCoreDataObject CreatePositionTemplateFromProduct(ICoreDataObject opportunityCoreDataObject, ICoreDataObject productCoreDataObject);
        /// <summary>
        /// Quantity defaults to 1 when the caller omits it.
        /// </summary>
        Task<IDependentCoreDataObject> CreateNewPositionFromProductAsync(ICoreDataObject opportunityCoreDataObject, ICoreDataObject productCoreDataObject, decimal quantity = 1);
        Task ApplyProductToPositionAsync(IDependentCoreDataObject positionCoreDataObject, ICoreDataObject productCoreDataObject);
        void ResetProductValues(IDependentCoreDataObject positionCoreDataObject);
        Task<bool> CanPositionChangeOpportunityCurrencyAsync(IDependentCoreDataObject positionCoreDataObject);
        Task CopyCurrencyToOpportunityAsync(IDependentCoreDataObject positionCoreDataObject);
        Task UpdatePricesForCurrencyAsync(IDependentCoreDataObject positionCoreDataObject);
        Task RecalculatePricesAsync(IDependentCoreDataObject positionCoreDataObject, FieldName changedFieldName, decimal? oldFieldValue);
        IDataObject CreateRecalculationDataObject();
        void ApplyValuesToRecalculationDataObject(IDependentCoreDataObject opportunityPositionCoreDataObject, IDataObject recalculationDataObject);
    }
}
