/*
 * Fills and maintains opportunity positions for this helper variant by overriding hooks of
 * OpportunityPositionHelperBase. A new position gets a fresh GGUID, zero prices, the opportunity's
 * currency and link, and a quantity that depends on whether it is a group. Associating a product
 * copies its identity and unit into the position, and a separate step copies its price into
 * adjusted, product and total price. The reset methods clear these two sets of fields again. For
 * recalculation, position values are written into a separate data object and selected results are
 * copied back, with tax rate fields handled only when the position type defines a tax rate GGUID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.DependentObjects;
using DorvaLin.Core.Framework.Data.ValueType;
using LorleRix.Backend;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.DependentObjects
{
    public class OpportunityPositionHelperOpen : OpportunityPositionHelperBase
    {
        /// <summary>
        /// Only a relative discount field is named, through a cast from the string "REBATE"; the
        /// absolute discount and both marginal return fields return null in this variant.
        /// </summary>
        public override FieldName DiscountRelativeField => (FieldName)"REBATE";
        public override FieldName DiscountAbsoluteField => null;
        public override FieldName MarginalReturnRelativeField => null;
        public override FieldName MarginalReturnAbsoluteField => null;
        
        public OpportunityPositionHelperOpen(ISession session, 
                                             ICoreDataObjectFactory coreDataObjectFactory, 
                                             IBackend backend, 
                                             IServerFeatureSet serverFeatureSet) 
            : base(session, coreDataObjectFactory, backend, serverFeatureSet)
        {
        }

        /// <summary>
        /// The tree is built on the session and the given dependent objects, and its
        /// InitializeAsync is awaited before it is returned, so callers always receive an
        /// initialized tree.
        /// </summary>
        public override async Task<IOpportunityPositionTree> CreatePositionTreeAsync(ICoreDependentObjects dependentObjects)
        {
            OpportunityPositionTreeOpen opportunityPositionTree = new OpportunityPositionTreeOpen(Session, dependentObjects);
            
            await opportunityPositionTree.InitializeAsync();
            
            return opportunityPositionTree;
        }

        /// <summary>
        /// Sets every field a blank position needs in one pass: identity, links, currency, zeroed
        /// prices and group settings. Each call generates a new GGUID, so two blank positions never
        /// share one.
        /// </summary>
        protected override void PopulateEmptyPositionFields(IDataObject positionDataObject, 
                                                            ICoreDataObject opportunityCoreDataObject, 
                                                            Boolean isGroup)
        {
            // The generated GUID is stored as its string form, not as a GUID value.
            positionDataObject.SetField
                (
                    LorleRix.DomainEntity.FieldNames.Gguid, 
                    GUID.Generate().ToString()
                );
            
            positionDataObject.SetField
                (
                    LorleRix.DomainEntity.FieldNames.OpportunityPosition.AdjustedPrice, 
                    0m
                );
            
            // The currency comes from the opportunity through the base class's GetCurrency, so a
            // new position starts in the opportunity's currency.
            positionDataObject.SetField
                (
                    LorleRix.DomainEntity.FieldNames.Currency, 
                    GetCurrency(opportunityCoreDataObject)
                );

            positionDataObject.SetField
                (
                    LorleRix.DomainEntity.FieldNames.OpportunityPosition.Rebate, 
                    0m
                );
            
            // The null-conditional operator stores null when the opportunity has no GGUID yet,
            // instead of throwing.
            positionDataObject.SetField
                (
                    LorleRix.DomainEntity.FieldNames.OpportunityPosition.OpportunityGuid, 
                    (opportunityCoreDataObject.GGUID)?.ToString()
                );
            
            positionDataObject.SetField
                (
                    LorleRix.DomainEntity.FieldNames.OpportunityPosition.ProductPrice, 
                    0m
                );
            
            // A group starts with quantity 0 and a plain position with 1; for example isGroup =
            // true gives 0m, and isGroup = false gives 1m.
            positionDataObject.SetField
                (
                    LorleRix.DomainEntity.FieldNames.OpportunityPosition.Quantity, 
                    isGroup ? decimal.Zero : decimal.One
                );
            positionDataObject.SetField
                (
                    LorleRix.DomainEntity.FieldNames.OpportunityPosition.TotalPrice, 
                    0m
                );
            
            positionDataObject.SetField
                (
                    LorleRix.DomainEntity.FieldNames.OpportunityPosition.IsGroup, 
                    isGroup
                );

            // Every new position starts at place 0 within its group, whether or not it is a group
            // itself.
            positionDataObject.SetField
                (
                    LorleRix.DomainEntity.FieldNames.OpportunityPosition.PositionInGroup, 
                    0
                );
        }
        
        /// <summary>
        /// Quantity is set to 1 here, as a reset also does. Price fields are filled
        /// separately by PopulatePriceFieldsFromProduct.
        /// </summary>
        protected override void PopulateProductAssociationFields(IDependentCoreDataObject positionCoreDataObject, 
                                                                 ICoreDataObject productCoreDataObject)
        {
            // The product's GGUID is stored as a value, not as a string, unlike the Gguid field
            // set on blank positions.
            positionCoreDataObject[LorleRix.DomainEntity.FieldNames.OpportunityPosition.ProductGuid]
                .SetValue(productCoreDataObject.GGUID);
            
            // The product's Keyword field supplies the position's product name.
            positionCoreDataObject[LorleRix.DomainEntity.FieldNames.OpportunityPosition.ProductName]
                .SetValue(productCoreDataObject[LorleRix.DomainEntity.FieldNames.Keyword].GetValue<String>());
            
            positionCoreDataObject[LorleRix.DomainEntity.FieldNames.OpportunityPosition.ProductNumber]
                .SetValue(productCoreDataObject[LorleRix.DomainEntity.FieldNames.Product.Number].GetValue<String>());
            
            positionCoreDataObject[LorleRix.DomainEntity.FieldNames.OpportunityPosition.ProductDescription]
                .SetValue(productCoreDataObject[LorleRix.DomainEntity.FieldNames.Product.Description].GetValue<String>());
    
            positionCoreDataObject[LorleRix.DomainEntity.FieldNames.OpportunityPosition.Quantity]
                .SetValue((Decimal?)Decimal.One);
            
            // The product's quantity unit is a suggested value, and only its first entry's display
            // text is used.
            ISuggestedValue quantityUnitSuggestedValue = productCoreDataObject[LorleRix.DomainEntity.FieldNames.Product.QuantityUnit]
                .GetValue<ISuggestedValue>();
            
            // With no suggested value on the product, the position's current unit is left
            // untouched. With a suggested value that has no entries or no display text, the unit
            // becomes an empty string.
            if (quantityUnitSuggestedValue != null)
            {
                positionCoreDataObject[LorleRix.DomainEntity.FieldNames.OpportunityPosition.QuantityUnit]
                    .SetValue(quantityUnitSuggestedValue.Values.FirstOrDefault()
                                                       ?.GetDisplayValue<String>() 
                              ?? String.Empty);
            }
        }
        
        protected override void PopulatePriceFieldsFromProduct(IDependentCoreDataObject positionCoreDataObject, 
                                                               ICoreDataObject productCoreDataObject)
        {
            // The price is read as a nullable decimal, so a product without a price passes null on
            // to all three price fields.
            Decimal? productPrice = productCoreDataObject[LorleRix.DomainEntity.FieldNames.Product.Price].GetValue<Decimal?>();
            
            // Purchase price is passed as zero, and PopulatePriceFields below does not use it.
            PopulatePriceFields(positionCoreDataObject, 
                                productPrice: productPrice, 
                                purchasePrice: Decimal.Zero);
        }
        
        /// <summary>
        /// Adjusted, product and total price all receive the same value, and the total is not
        /// multiplied by quantity here. For example, productPrice 25 with quantity 3 leaves
        /// TotalPrice at 25 until a recalculation copies a new total back.
        /// </summary>
        protected override void PopulatePriceFields(IDependentCoreDataObject positionCoreDataObject, 
                                                    Decimal? productPrice, 
                                                    Decimal? purchasePrice)
        {
            positionCoreDataObject[LorleRix.DomainEntity.FieldNames.OpportunityPosition.AdjustedPrice].SetValue(productPrice);
            positionCoreDataObject[LorleRix.DomainEntity.FieldNames.OpportunityPosition.ProductPrice].SetValue(productPrice);
            
            positionCoreDataObject[LorleRix.DomainEntity.FieldNames.OpportunityPosition.TotalPrice].SetValue(productPrice);
        }
        
        /// <summary>
        /// A reset sets the quantity back to 1 and the unit to an empty string. Name, number and
        /// description become null, and so does the product GGUID.
        /// </summary>
        protected override void ResetProductAssociationFields(IDependentCoreDataObject positionCoreDataObject)
        {
            // The casts give each null a type, so the matching SetValue overload is chosen.
            positionCoreDataObject[LorleRix.DomainEntity.FieldNames.OpportunityPosition.ProductGuid].SetValue((GUID)null);
            positionCoreDataObject[LorleRix.DomainEntity.FieldNames.OpportunityPosition.ProductName].SetValue((String)null);
            positionCoreDataObject[LorleRix.DomainEntity.FieldNames.OpportunityPosition.ProductNumber].SetValue((String)null);
            positionCoreDataObject[LorleRix.DomainEntity.FieldNames.OpportunityPosition.ProductDescription].SetValue((String)null);
            
            positionCoreDataObject[LorleRix.DomainEntity.FieldNames.OpportunityPosition.Quantity].SetValue((Decimal?)Decimal.One);
            positionCoreDataObject[LorleRix.DomainEntity.FieldNames.OpportunityPosition.QuantityUnit].SetValue(String.Empty);
        }
        
        /// <summary>
        /// Unlike the product fields, which are reset to null, the three price fields are reset to
        /// zero.
        /// </summary>
        protected override void ResetPriceFields(IDependentCoreDataObject positionCoreDataObject)
        {
            positionCoreDataObject[LorleRix.DomainEntity.FieldNames.OpportunityPosition.AdjustedPrice].SetValue((Decimal?)Decimal.Zero);
            positionCoreDataObject[LorleRix.DomainEntity.FieldNames.OpportunityPosition.ProductPrice].SetValue((Decimal?)Decimal.Zero);
            
            positionCoreDataObject[LorleRix.DomainEntity.FieldNames.OpportunityPosition.TotalPrice].SetValue((Decimal?)Decimal.Zero);
        }

        #region Recalculation Support

        /// <summary>
        /// The yield iterator builds the four names again on each enumeration. TotalPrice is left
        /// out of this list, although it is sent to and copied back from the recalculation object.
        /// </summary>
        protected override IEnumerable<FieldName> RecalculationReadonlyFieldNames
        {
            get
            {
                yield return LorleRix.DomainEntity.FieldNames.OpportunityPosition.ProductPrice;
                yield return LorleRix.DomainEntity.FieldNames.OpportunityPosition.AdjustedPrice;
                yield return LorleRix.DomainEntity.FieldNames.OpportunityPosition.Rebate;
                yield return LorleRix.DomainEntity.FieldNames.OpportunityPosition.Quantity;
            }
        }
        
        /// <summary>
        /// Copies the position's identity, product link, price fields and currency into the
        /// recalculation data object, adding tax rate fields when the position type supports them.
        /// </summary>
        protected override void SetRecalculationDataObjectFields(IDependentCoreDataObject positionCoreDataObject, 
                                                                 IDataObject recalculationDataObject)
        {
            GUID positionGguid = positionCoreDataObject.GGUID;
                
            // An unsaved position may have no GGUID, so a fresh one is generated for the request.
            // It is not stored on the position, so each recalculation of that position sends a
            // different GGUID.
            if (positionGguid == null)
            {
                positionGguid = GUID.Generate();
            }
            
            recalculationDataObject.SetField(LorleRix.DomainEntity.FieldNames.Gguid, positionGguid.ToString());
            
            // The product GGUID is sent through the string helper, as is the currency below.
            SetRecalculationStringField(positionCoreDataObject, recalculationDataObject, LorleRix.DomainEntity.FieldNames.OpportunityPosition.ProductGuid);
            
            // The five price and quantity fields are sent as decimals; the same five are copied
            // back in CopyRecalculatedFieldValues.
            SetRecalculationDecimalField(positionCoreDataObject, recalculationDataObject, LorleRix.DomainEntity.FieldNames.OpportunityPosition.ProductPrice);
            SetRecalculationDecimalField(positionCoreDataObject, recalculationDataObject, LorleRix.DomainEntity.FieldNames.OpportunityPosition.AdjustedPrice);
            SetRecalculationDecimalField(positionCoreDataObject, recalculationDataObject, LorleRix.DomainEntity.FieldNames.OpportunityPosition.Rebate);
            SetRecalculationDecimalField(positionCoreDataObject, recalculationDataObject, LorleRix.DomainEntity.FieldNames.OpportunityPosition.Quantity);
            SetRecalculationDecimalField(positionCoreDataObject, recalculationDataObject, LorleRix.DomainEntity.FieldNames.OpportunityPosition.TotalPrice);
            
            SetRecalculationStringField(positionCoreDataObject, recalculationDataObject, LorleRix.DomainEntity.FieldNames.Currency);

            // Tax rate fields are sent only when the position type defines TaxRateGuid, so
            // positions without tax rates send a smaller request.
            if (PositionSupportsTaxRates(positionCoreDataObject))
            {
                SetTaxRateRecalculationFields(positionCoreDataObject, recalculationDataObject);
            }
        }

        /// <summary>
        /// Copies back only the five price and quantity fields and, when supported, the tax rate
        /// fields. Gguid, ProductGuid and Currency are sent but never copied back.
        /// </summary>
        protected override void CopyRecalculatedFieldValues(IDependentCoreDataObject positionCoreDataObject, 
                                                            IDataObject recalculationDataObject)
        {
            CopyRecalculatedFieldValue(positionCoreDataObject, recalculationDataObject, LorleRix.DomainEntity.FieldNames.OpportunityPosition.ProductPrice);
            CopyRecalculatedFieldValue(positionCoreDataObject, recalculationDataObject, LorleRix.DomainEntity.FieldNames.OpportunityPosition.AdjustedPrice);
            CopyRecalculatedFieldValue(positionCoreDataObject, recalculationDataObject, LorleRix.DomainEntity.FieldNames.OpportunityPosition.Rebate);
            CopyRecalculatedFieldValue(positionCoreDataObject, recalculationDataObject, LorleRix.DomainEntity.FieldNames.OpportunityPosition.Quantity);
            CopyRecalculatedFieldValue(positionCoreDataObject, recalculationDataObject, LorleRix.DomainEntity.FieldNames.OpportunityPosition.TotalPrice);

            if (PositionSupportsTaxRates(positionCoreDataObject))
            {
                CopyRecalculatedTaxRateFieldValues(positionCoreDataObject, recalculationDataObject);
            }
        }

        /// <summary>
        /// Tests whether the type definition contains the field, not whether the position has a
        /// value in it, so a position with an empty tax rate still counts as supporting tax rates.
        /// </summary>
        private Boolean PositionSupportsTaxRates(IDependentCoreDataObject positionCoreDataObject)
        {
            return positionCoreDataObject.ObjectTypeDefinition.Fields
                                         .ContainsKey(LorleRix.DomainEntity.FieldNames.OpportunityPosition.TaxRateGuid);
        }
        
        private void SetTaxRateRecalculationFields(IDependentCoreDataObject positionCoreDataObject, 
                                                   IDataObject recalculationDataObject)
        {
            // TaxRateGuid is written straight into the data object as a string, or as null when
            // the position has no tax rate GGUID.
            recalculationDataObject.SetField(LorleRix.DomainEntity.FieldNames.OpportunityPosition.TaxRateGuid, 
                positionCoreDataObject[LorleRix.DomainEntity.FieldNames.OpportunityPosition.TaxRateGuid].GetValue<GUID>()?.ToString());

            // The tax rate's country, type and exemption reason go as strings, and the percentage
            // and the two totals go as decimals.
            SetRecalculationStringField(positionCoreDataObject, recalculationDataObject, LorleRix.DomainEntity.FieldNames.OpportunityPosition.TaxRateCountry);
            SetRecalculationStringField(positionCoreDataObject, recalculationDataObject, LorleRix.DomainEntity.FieldNames.OpportunityPosition.TaxRateType);
            SetRecalculationStringField(positionCoreDataObject, recalculationDataObject, LorleRix.DomainEntity.FieldNames.OpportunityPosition.TaxRateExemptionReason);
            
            SetRecalculationDecimalField(positionCoreDataObject, recalculationDataObject, LorleRix.DomainEntity.FieldNames.OpportunityPosition.TaxRatePercentage);
            SetRecalculationDecimalField(positionCoreDataObject, recalculationDataObject, LorleRix.DomainEntity.FieldNames.OpportunityPosition.TaxRateTotalTaxAmount);
            SetRecalculationDecimalField(positionCoreDataObject, recalculationDataObject, LorleRix.DomainEntity.FieldNames.OpportunityPosition.TaxRateTotalGrossAmount);
        }

        private void CopyRecalculatedTaxRateFieldValues(IDependentCoreDataObject positionCoreDataObject, 
                                                        IDataObject recalculationDataObject)
        {
            // The three string tax fields are copied only when the result contains them, so a
            // missing field keeps the position's value instead of being overwritten.
            if (recalculationDataObject.ContainsField(LorleRix.DomainEntity.FieldNames.OpportunityPosition.TaxRateCountry))
            {
                CopyRecalculatedFieldValue(positionCoreDataObject, recalculationDataObject, LorleRix.DomainEntity.FieldNames.OpportunityPosition.TaxRateCountry);
            }

            if (recalculationDataObject.ContainsField(LorleRix.DomainEntity.FieldNames.OpportunityPosition.TaxRateType))
            {
                CopyRecalculatedFieldValue(positionCoreDataObject, recalculationDataObject, LorleRix.DomainEntity.FieldNames.OpportunityPosition.TaxRateType);
            }

            if (recalculationDataObject.ContainsField(LorleRix.DomainEntity.FieldNames.OpportunityPosition.TaxRateExemptionReason))
            {
                CopyRecalculatedFieldValue(positionCoreDataObject, recalculationDataObject, LorleRix.DomainEntity.FieldNames.OpportunityPosition.TaxRateExemptionReason);
            }

            // The percentage and both tax totals are copied without a presence check.
            CopyRecalculatedFieldValue(positionCoreDataObject, recalculationDataObject, LorleRix.DomainEntity.FieldNames.OpportunityPosition.TaxRatePercentage);
            CopyRecalculatedFieldValue(positionCoreDataObject, recalculationDataObject, LorleRix.DomainEntity.FieldNames.OpportunityPosition.TaxRateTotalTaxAmount);
            CopyRecalculatedFieldValue(positionCoreDataObject, recalculationDataObject, LorleRix.DomainEntity.FieldNames.OpportunityPosition.TaxRateTotalGrossAmount);
        }

        #endregion // Recalculation Support
    }
}
