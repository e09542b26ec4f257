/*
 * Supplies the position rules for an opportunity edition whose lines carry a single relative
 * rebate and a quantity unit taken from a product selection list. It overrides base-class hooks to
 * build and initialize the position tree, to fill a blank line, to fill a line from a product, to
 * reset a line and to build the record sent for price recalculation. A blank line gets zero prices
 * and quantity 1. A product line copies the product's price into the product, adjusted and total
 * price fields. A reset returns a line to blank values in a given currency.
 */
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.ValueType;
using DorvaLin.Core.Framework.Data.DependentObjects;
using DorvaLin.Core.Framework.Data.Formatting.Currency;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Wrapper
{
    /// <summary>
    /// Edition with a single rebate field and no absolute discount or margin fields. The quantity
    /// unit comes from a selection list.
    /// </summary>
    public class OpportunityPositionHelperOpen : OpportunityPositionHelperBase
    {
        /// <summary>
        /// REBATE is the only discount field this edition has, so it is the one discount value
        /// SetRecalculationDataObjectFields passes on.
        /// </summary>
        public override FieldName DiscountRelativeField => (FieldName)"REBATE";
        /// <summary>
        /// These fields are null because this edition has no such data. Its recalculation below
        /// never asks for them.
        /// </summary>
        public override FieldName DiscountAbsoluteField => null;
        public override FieldName MarginalReturnRelativeField => null;
        public override FieldName MarginalReturnAbsoluteField => null;

        public OpportunityPositionHelperOpen(
            ICoreDataObjectFactory coreDataObjectFactory,
            IObjectTypeDefinitionRepository definitionRepository,
            ICurrencyService currencyService,
            IWindowManager windowManager)
            : base(coreDataObjectFactory, definitionRepository, currencyService, windowManager)
        { }

        /// <summary>
        /// The tree is initialized before it is returned, so callers get it already built; an
        /// exception from InitializeAsync propagates and no tree is returned.
        /// </summary>
        public override async Task<IOpportunityPositionTree> CreatePositionTreeAsync(ICoreDependentObjects dependentObjects)
        {
            var positionTree = new OpportunityPositionTreeOpen(this, dependentObjects);

            await positionTree.InitializeAsync();

            return positionTree;
        }

        /// <summary>
        /// A blank line starts at quantity 1 with every price and the rebate at 0, so its total of
        /// 0 already agrees with 1 × 0.
        /// </summary>
        protected override void FillNewPositionValues(ICoreDataObject opportunityCoreDataObject, IDataObject positionDataObject)
        {
            positionDataObject.SetField(FieldNames.OpportunityPosition.AdjustedPrice, decimal.Zero);
            positionDataObject.SetField(FieldNames.Currency, GetDefaultPositionCurrency(opportunityCoreDataObject));
            positionDataObject.SetField(FieldNames.OpportunityPosition.Rebate, decimal.Zero);
            // With no GGUID on the opportunity, the null-conditional yields null and the link
            // field is set to null instead of throwing.
            positionDataObject.SetField(FieldNames.OpportunityPosition.OpportunityGuid, opportunityCoreDataObject.GGUID?.ToString());
            positionDataObject.SetField(FieldNames.OpportunityPosition.ProductPrice, decimal.Zero);
            positionDataObject.SetField(FieldNames.OpportunityPosition.Quantity, decimal.One);
            positionDataObject.SetField(FieldNames.OpportunityPosition.TotalPrice, decimal.Zero);

            // Für eine Gruppe
            positionDataObject.SetField(FieldNames.OpportunityPosition.IsGroup, false);
            // Group flag and index are set explicitly, so a new line never starts as a group and
            // starts at index 0.
            positionDataObject.SetField(FieldNames.OpportunityPosition.PositionInGroup, 0);
        }

        /// <summary>
        /// Unlike FillNewPositionValues, currency and prices come from the product through
        /// SetPositionFromProductValues, not from the opportunity default.
        /// </summary>
        protected override void FillNewPositionFromProductValues(ICoreDataObject opportunityCoreDataObject, ICoreDataObject productCoreDataObject, IDataObject positionDataObject)
        {
            positionDataObject.SetField(FieldNames.OpportunityPosition.OpportunityGuid, opportunityCoreDataObject.GGUID?.ToString());

            // Für eine Gruppe
            positionDataObject.SetField(FieldNames.OpportunityPosition.IsGroup, false);
            positionDataObject.SetField(FieldNames.OpportunityPosition.PositionInGroup, 0);

            SetPositionFromProductValues(productCoreDataObject, positionDataObject);
        }

        /// <summary>
        /// Overwrites a line's product, price and quantity fields with the product's values. For
        /// example, a product priced 25 gives product, adjusted and total price of 25, rebate 0 and
        /// quantity 1, so total equals unit price.
        /// </summary>
        protected override void SetPositionFromProductValues(ICoreDataObject productCoreDataObject, IDataObject positionDataObject)
        {
            // Kept nullable, so a product without a price leaves the price fields empty rather
            // than zero.
            var productPrice = productCoreDataObject[FieldNames.Product.Price].GetValue<decimal?>();

            positionDataObject.SetField(FieldNames.OpportunityPosition.AdjustedPrice, productPrice);
            positionDataObject.SetField(FieldNames.Currency, productCoreDataObject[FieldNames.Currency].GetValue<string>());
            positionDataObject.SetField(FieldNames.OpportunityPosition.Rebate, decimal.Zero);
            positionDataObject.SetField(FieldNames.OpportunityPosition.ProductGuid, productCoreDataObject.GGUID.ToString());
            positionDataObject.SetField(FieldNames.OpportunityPosition.ProductName, productCoreDataObject[FieldNames.Keyword].GetValue<string>());
            positionDataObject.SetField(FieldNames.OpportunityPosition.ProductNumber, productCoreDataObject[FieldNames.Product.Number].GetValue<string>());
            positionDataObject.SetField(FieldNames.OpportunityPosition.ProductPrice, productPrice);
            positionDataObject.SetField(FieldNames.OpportunityPosition.Quantity, decimal.One);
            positionDataObject.SetField(FieldNames.OpportunityPosition.TotalPrice, productPrice);
            positionDataObject.SetField(FieldNames.OpportunityPosition.ProductDescription, productCoreDataObject[FieldNames.Product.Description].GetValue<string>());

            // The unit is a selection value, so only its first entry's display text is copied. An
            // empty list gives an empty string.
            var quantityUnit = productCoreDataObject[FieldNames.Product.QuantityUnit].GetValue<ISuggestedValue>();

            // With no unit on the product, the line keeps whatever unit it already had.
            if (quantityUnit != null)
            {
                positionDataObject.SetField(FieldNames.OpportunityPosition.QuantityUnit, quantityUnit.Values.FirstOrDefault()?.GetDisplayValue<string>() ?? string.Empty);
            }
        }

        /// <summary>
        /// Only the fields listed here change; the opportunity link and ProductGuid keep their
        /// current values, while name, number and description become null.
        /// </summary>
        protected override void ResetPositionFields(IDependentCoreDataObject positionCoreDataObject, string currency)
        {
            positionCoreDataObject[FieldNames.OpportunityPosition.AdjustedPrice].SetValue<decimal?>(decimal.Zero);
            positionCoreDataObject[FieldNames.Currency].SetValue(currency);
            positionCoreDataObject[FieldNames.OpportunityPosition.Rebate].SetValue<decimal?>(decimal.Zero);
            positionCoreDataObject[FieldNames.OpportunityPosition.ProductName].SetValue(null as string);
            positionCoreDataObject[FieldNames.OpportunityPosition.ProductNumber].SetValue(null as string);
            positionCoreDataObject[FieldNames.OpportunityPosition.ProductPrice].SetValue<decimal?>(decimal.Zero);
            // Quantity returns to 1 rather than 0, matching a blank line, so prices of 0 still
            // give a total of 0.
            positionCoreDataObject[FieldNames.OpportunityPosition.Quantity].SetValue<decimal?>(decimal.One);
            positionCoreDataObject[FieldNames.OpportunityPosition.TotalPrice].SetValue<decimal?>(decimal.Zero);
            positionCoreDataObject[FieldNames.OpportunityPosition.ProductDescription].SetValue(null as string);
            // A reset clears the unit to an empty string, not null, in line with the fallback
            // above.
            positionCoreDataObject[FieldNames.OpportunityPosition.QuantityUnit].SetValue(string.Empty);
        }

        /// <summary>
        /// Copies the line's current id, product link, prices, rebate, quantity, total and currency
        /// into the recalculation record. The absolute discount and margin fields, which are null
        /// in this edition, are never passed.
        /// </summary>
        protected override void SetRecalculationDataObjectFields(IDependentCoreDataObject positionCoreDataObject, IDataObject recalculationDataObject)
        {
            // The line may not have an id yet. A new one is made so the recalculation record
            // always carries one, but it is not written back to the line.
            var gguid = (positionCoreDataObject as ICoreXrmObject).GGUID;
            if (gguid == null) gguid = GUID.Generate();
            recalculationDataObject.SetField(FieldNames.Gguid, gguid.ToString());

            // ProductGuid and currency are written as strings; the price, rebate, quantity and
            // total fields are written as decimals.
            SetRecalculationStringField(positionCoreDataObject, recalculationDataObject, FieldNames.OpportunityPosition.ProductGuid);
            SetRecalculationDecimalField(positionCoreDataObject, recalculationDataObject, ProductPriceField);
            SetRecalculationDecimalField(positionCoreDataObject, recalculationDataObject, AdjustedPriceField);
            // DiscountRelativeField resolves to REBATE here, the same rebate the fill and reset
            // methods set to 0.
            SetRecalculationDecimalField(positionCoreDataObject, recalculationDataObject, DiscountRelativeField);
            SetRecalculationDecimalField(positionCoreDataObject, recalculationDataObject, QuantityField);
            SetRecalculationDecimalField(positionCoreDataObject, recalculationDataObject, TotalPriceField);
            SetRecalculationStringField(positionCoreDataObject, recalculationDataObject, CurrencyNatField);
        }
    }
}
