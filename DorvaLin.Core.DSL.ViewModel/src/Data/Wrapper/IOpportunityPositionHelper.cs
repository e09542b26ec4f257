#pragma warning disable CS1591

using System;
using DorvaLin.Core.Framework.Data;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Wrapper
{
    /// <summary>
    /// Combines the typed position tree factory with the field names used for opportunity
    /// positions.
    /// </summary>
    public interface IOpportunityPositionHelper : IPositionHelper<IOpportunityPositionTree>, IPositionHelper
    {
        /// <summary>
        /// Creates a new position-CoreDataObject from the default template and sets up the necessary mapping-fields.
        /// </summary>
        /// <param name="opportunityCoreDataObject">Opportunity whose child-fields and possible price holder are initialized/used.</param>
        /// <returns>New position-CoreDataObject.</returns>
        IDependentCoreDataObject CreateNewPosition(ICoreDataObject opportunityCoreDataObject);

        /// <summary>
        /// Creates a new Position-CoreDataObject from the given Product-CDO and sets up the mapping-fields.
        /// </summary>
        /// <param name="opportunityCoreDataObject">Subject CoreDataObject, used to determine prices.</param>
        /// <param name="productCoreDataObject">Product CoreDataObject with product-values.</param>
        /// <returns>
        /// Dependent-CoreDataObject with applied Product-Fieldvalues.
        /// </returns>
        IDependentCoreDataObject CreatePositionTemplateFromProduct(ICoreDataObject opportunityCoreDataObject, ICoreDataObject productCoreDataObject);

        /// <summary>
        /// Creates a new position-CoreDataObject from given Product-CDO and sets up mapping-fields.
        /// Returns created position-CDO via given position-added-callback-function.
        /// </summary>
        /// <param name="opportunityCoreDataObject">Subject CoreDataObject, used to determine prices.</param>
        /// <param name="productCoreDataObject">Product-CoreDataObject with product-values.</param>
        /// <param name="positionCreatedCallback">Callback-function that's called after position-CoreDataObject is created.</param>
        /// <param name="quantity">Quantity of the product to add (default: 1).</param>
        void CreateNewPositionFromProduct(ICoreDataObject opportunityCoreDataObject, ICoreDataObject productCoreDataObject, Action<IDependentCoreDataObject> positionCreatedCallback, decimal quantity=1);

        /// <summary>
        /// Applys (sets) product-values to/or initialize Opportunity-Position-CDO
        /// </summary>
        /// <param name="opportunityPositionCoreDataObject">Position-CDO (target)</param>
        /// <param name="productCoreDataObject">Product-CDO (source)</param>
        /// <param name="parentOpportunity">Parent opportunity (used to determine prices)</param>
        void ApplyProductToPosition(IDependentCoreDataObject opportunityPositionCoreDataObject, ICoreDataObject productCoreDataObject, ICoreDataObject parentOpportunity);

        /// <summary>
        /// Sets specific fields to undefined/null.
        /// Use Case is to reset values when a product has been changed.
        /// </summary>
        /// <param name="positionCoreDataObject">Position core data object</param>
        /// <param name="parentOpportunity">Parent opportunity (used for prices)</param>
        void ResetPositionFields(IDependentCoreDataObject positionCoreDataObject, ICoreDataObject parentOpportunity);

        /// <summary>
        /// Creates an op-position-populated dataobject to recalculate prices.
        /// (Can be excluded because not every business web supports recalculation, so it wouldnt be synchonized afterwards.)
        /// </summary>
        /// <returns>Op-Position-Dataobject, that can be passed to recalculation-method via crmservice.</returns>
        IDataObject CreateRecalculationDataObject();

        /// <summary>
        /// Applies Position-Field-Values to Op-Position-Dataobject for recalculation
        /// </summary>
        /// <param name="opportunityPositionCoreDataObject">Source Position-CoreDataObject</param>
        /// <param name="recalculationDataObject">Target Dataobject</param>
        void ApplyValuesToRecalculationDataObject(IDependentCoreDataObject opportunityPositionCoreDataObject, IDataObject recalculationDataObject);
    }
}
