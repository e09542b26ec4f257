/*
 * Specializes the opportunity position helper with this variant's discount and margin field names,
 * and fills position records either with fixed defaults or with values copied from a product.
 * Product-based filling derives the absolute margin as sales price minus purchase price and the
 * relative margin as that margin's percentage of the sales price. ResetPositionFields returns the
 * product-derived values to zero or null under a given currency. CreatePositionTreeAsync builds an
 * OpportunityPositionTreeGw bound to this helper and awaits its initialization before returning
 * it. SetRecalculationDataObjectFields copies a fixed set of position fields into a recalculation
 * object, reading four of those names from the properties overridden here.
 */
using System;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.ValueType;
using DorvaLin.Core.Framework.Data.DependentObjects;
using DorvaLin.Core.Framework.Data.Formatting.Currency;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Wrapper
{
    public class OpportunityPositionHelperGw : OpportunityPositionHelperBase
    {
        /// <summary>
        /// Supplies the base class with this variant's field name for the relative discount; this
        /// and the next three names are also the keys SetRecalculationDataObjectFields copies into
        /// the recalculation object.
        /// </summary>
        public override FieldName DiscountRelativeField
        {
            get { return (FieldName)"DISCOUNT"; }
        }

        public override FieldName DiscountAbsoluteField
        {
            get { return (FieldName)"DISCOUNTABSOLUT"; }
        }

        public override FieldName MarginalReturnRelativeField
        {
            get { return (FieldName)"MARGINALRETURNRELATIVE"; }
        }

        public override FieldName MarginalReturnAbsoluteField
        {
            get { return (FieldName)"MARGINALRETURN"; }
        }
        
        public OpportunityPositionHelperGw(
            ICoreDataObjectFactory coreDataObjectFactory,
            IObjectTypeDefinitionRepository definitionRepository,
            ICurrencyService currencyService,
            IWindowManager windowManager)
            : base(coreDataObjectFactory, definitionRepository, currencyService, windowManager)
        { }

        /// <summary>
        /// Passes this helper and the dependent objects into the tree, and awaits InitializeAsync
        /// before returning, so callers only ever receive a tree whose initialization has
        /// completed.
        /// </summary>
        public override async Task<IOpportunityPositionTree> CreatePositionTreeAsync(ICoreDependentObjects dependentObjects)
        {
            var positionTree = new OpportunityPositionTreeGw(this, dependentObjects);

            await positionTree.InitializeAsync();

            return positionTree;
        }

        /// <summary>
        /// Defaults for a position with no product: quantity 1, every amount zero, and relative
        /// margin 100, the same value GetMarginalReturnRelative yields for a zero product price.
        /// The currency comes from the opportunity through the base method
        /// GetDefaultPositionCurrency.
        /// </summary>
        protected override void FillNewPositionValues(ICoreDataObject opportunityCoreDataObject, IDataObject positionDataObject)
        {
            positionDataObject.SetField(FieldNames.Gguid, GUID.Generate().ToString());
            positionDataObject.SetField(FieldNames.OpportunityPosition.AdjustedPrice, decimal.Zero);
            positionDataObject.SetField(FieldNames.Currency, GetDefaultPositionCurrency(opportunityCoreDataObject));
            positionDataObject.SetField(FieldNames.OpportunityPosition.Discount, decimal.Zero);
            positionDataObject.SetField(FieldNames.OpportunityPosition.DiscountAbsolute, decimal.Zero);
            positionDataObject.SetField(FieldNames.OpportunityPosition.MarginalReturn, decimal.Zero);
            positionDataObject.SetField(FieldNames.OpportunityPosition.MarginalReturnRelative, 100M);
            // When the opportunity has no GGUID, the null-conditional operator stores null as the
            // link instead of throwing.
            positionDataObject.SetField(FieldNames.OpportunityPosition.OpportunityGuid, opportunityCoreDataObject.GGUID?.ToString());
            positionDataObject.SetField(FieldNames.OpportunityPosition.OptionalPosition, false);
            positionDataObject.SetField(FieldNames.OpportunityPosition.ProductPrice, decimal.Zero);
            positionDataObject.SetField(FieldNames.OpportunityPosition.Quantity, decimal.One);
            positionDataObject.SetField(FieldNames.OpportunityPosition.TotalPrice, decimal.Zero);

            // Für eine Gruppe
            positionDataObject.SetField(FieldNames.OpportunityPosition.IsGroup, false);
            positionDataObject.SetField(FieldNames.OpportunityPosition.PositionInGroup, 0);
        }

        /// <summary>
        /// Sets only identity, opportunity link, optional flag and group fields itself, then
        /// delegates every product-dependent value to SetPositionFromProductValues, so both
        /// creation paths fill product data the same way.
        /// </summary>
        protected override void FillNewPositionFromProductValues(ICoreDataObject opportunityCoreDataObject, ICoreDataObject productCoreDataObject, IDataObject positionDataObject)
        {
            positionDataObject.SetField(FieldNames.Gguid, GUID.Generate().ToString());

            positionDataObject.SetField(FieldNames.OpportunityPosition.OpportunityGuid, opportunityCoreDataObject.GGUID?.ToString());
            positionDataObject.SetField(FieldNames.OpportunityPosition.OptionalPosition, false);

            // Für eine Gruppe
            positionDataObject.SetField(FieldNames.OpportunityPosition.IsGroup, false);
            positionDataObject.SetField(FieldNames.OpportunityPosition.PositionInGroup, 0);

            SetPositionFromProductValues(productCoreDataObject, positionDataObject);
        }

        protected override void SetPositionFromProductValues(ICoreDataObject productCoreDataObject, IDataObject positionDataObject)
        {
            // A missing price or purchase price counts as zero; for example, price 80 with no
            // purchase price gives a margin of 80 and a relative margin of 100.
            var productPrice = productCoreDataObject[FieldNames.Product.Price].GetValue<decimal?>() ?? decimal.Zero;
            var purchasePrice = productCoreDataObject[FieldNames.Product.PurchasePrice].GetValue<decimal?>() ?? decimal.Zero;
            // Example: price 200 and purchase price 150 give a margin of 50, and
            // GetMarginalReturnRelative turns that into 50 / 200 * 100 = 25.
            var marginalReturn = GetMarginalReturn(productPrice, purchasePrice);

            // The adjusted price starts equal to the product price because both discount fields
            // are set to zero just below.
            positionDataObject.SetField(FieldNames.OpportunityPosition.AdjustedPrice, productPrice);
            // The currency is taken from the product record, not from the opportunity as in
            // FillNewPositionValues.
            positionDataObject.SetField(FieldNames.Currency, productCoreDataObject[FieldNames.Currency].GetValue<string>());
            positionDataObject.SetField(FieldNames.OpportunityPosition.Discount, decimal.Zero);
            positionDataObject.SetField(FieldNames.OpportunityPosition.DiscountAbsolute, decimal.Zero);
            positionDataObject.SetField(FieldNames.OpportunityPosition.MarginalReturn, marginalReturn);
            positionDataObject.SetField(FieldNames.OpportunityPosition.MarginalReturnRelative, GetMarginalReturnRelative(productPrice, marginalReturn));
            positionDataObject.SetField(FieldNames.OpportunityPosition.ProductGuid, productCoreDataObject.GGUID.ToString());
            positionDataObject.SetField(FieldNames.OpportunityPosition.ProductName, productCoreDataObject[FieldNames.Keyword].GetValue<string>());
            positionDataObject.SetField(FieldNames.OpportunityPosition.ProductNumber, productCoreDataObject[FieldNames.Product.Number].GetValue<string>());
            positionDataObject.SetField(FieldNames.OpportunityPosition.ProductPrice, productPrice);
            positionDataObject.SetField(FieldNames.OpportunityPosition.Quantity, decimal.Zero);
            positionDataObject.SetField(FieldNames.OpportunityPosition.QuantityUnit, productCoreDataObject[FieldNames.Product.QuantityUnit].GetValue<string>());
            positionDataObject.SetField(FieldNames.OpportunityPosition.TotalPrice, productPrice);
            positionDataObject.SetField(FieldNames.OpportunityPosition.ProductDescription, productCoreDataObject[FieldNames.Product.Description].GetValue<string>());
        }

        /// <summary>
        /// Clears product-derived fields to zero or null, puts quantity back to 1 and applies the
        /// given currency. Unlike FillNewPositionValues, the relative margin is set to 0 here, not
        /// 100.
        /// </summary>
        protected override void ResetPositionFields(IDependentCoreDataObject positionCoreDataObject, string currency)
        {
            positionCoreDataObject[FieldNames.OpportunityPosition.AdjustedPrice].SetValue<decimal?>(decimal.Zero);
            positionCoreDataObject[FieldNames.Currency].SetValue(currency);
            positionCoreDataObject[FieldNames.OpportunityPosition.Discount].SetValue<decimal?>(decimal.Zero);
            positionCoreDataObject[FieldNames.OpportunityPosition.DiscountAbsolute].SetValue<decimal?>(decimal.Zero);
            positionCoreDataObject[FieldNames.OpportunityPosition.MarginalReturn].SetValue<decimal?>(decimal.Zero);
            positionCoreDataObject[FieldNames.OpportunityPosition.MarginalReturnRelative].SetValue<decimal?>(decimal.Zero);
            positionCoreDataObject[FieldNames.OpportunityPosition.ProductName].SetValue(null as string);
            positionCoreDataObject[FieldNames.OpportunityPosition.ProductNumber].SetValue(null as string);
            positionCoreDataObject[FieldNames.OpportunityPosition.ProductPrice].SetValue<decimal?>(decimal.Zero);
            positionCoreDataObject[FieldNames.OpportunityPosition.Quantity].SetValue<decimal?>(decimal.One);
            positionCoreDataObject[FieldNames.OpportunityPosition.QuantityUnit].SetValue(null as string);
            positionCoreDataObject[FieldNames.OpportunityPosition.TotalPrice].SetValue<decimal?>(decimal.Zero);
            positionCoreDataObject[FieldNames.OpportunityPosition.ProductDescription].SetValue(null as string);
        }

        /// <summary>
        /// Returns 100 for a zero price, which also avoids a division by zero. Otherwise it returns
        /// the margin as a percentage of the price; a purchase price above the sales price gives a
        /// negative result, e.g. price 100 and margin -20 give -20.
        /// </summary>
        private decimal GetMarginalReturnRelative(decimal productPrice, decimal marginalReturn)
        {
            if (productPrice == decimal.Zero) return 100M;

            return marginalReturn / productPrice * 100M;
        }

        /// <summary>
        /// The result has no lower bound, so it is negative whenever the purchase price exceeds the
        /// product price.
        /// </summary>
        private decimal GetMarginalReturn(decimal productPrice, decimal purchasePrice)
        {
            return productPrice - purchasePrice;
        }

        /// <summary>
        /// Copies the product GUID and the currency through the string helper and the seven price,
        /// discount, quantity and margin fields through the decimal helper. The discount and margin
        /// names come from the properties overridden in this class; the other field names are
        /// inherited.
        /// </summary>
        protected override void SetRecalculationDataObjectFields(IDependentCoreDataObject positionCoreDataObject, IDataObject recalculationDataObject)
        {
            SetRecalculationStringField(positionCoreDataObject, recalculationDataObject, FieldNames.OpportunityPosition.ProductGuid);
            SetRecalculationDecimalField(positionCoreDataObject, recalculationDataObject, ProductPriceField);
            SetRecalculationDecimalField(positionCoreDataObject, recalculationDataObject, AdjustedPriceField);
            SetRecalculationDecimalField(positionCoreDataObject, recalculationDataObject, DiscountRelativeField);
            SetRecalculationDecimalField(positionCoreDataObject, recalculationDataObject, DiscountAbsoluteField);
            SetRecalculationDecimalField(positionCoreDataObject, recalculationDataObject, QuantityField);
            SetRecalculationDecimalField(positionCoreDataObject, recalculationDataObject, MarginalReturnRelativeField);
            SetRecalculationDecimalField(positionCoreDataObject, recalculationDataObject, MarginalReturnAbsoluteField);
            SetRecalculationDecimalField(positionCoreDataObject, recalculationDataObject, TotalPriceField);
            SetRecalculationStringField(positionCoreDataObject, recalculationDataObject, CurrencyNatField);
        }
    }
}
