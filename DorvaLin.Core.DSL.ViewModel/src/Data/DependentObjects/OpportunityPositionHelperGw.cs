/*
 * Supplies the opportunity-position behaviour that OpportunityPositionHelperBase leaves to its
 * subclasses: the discount and margin field names, the position tree, and how position fields are
 * filled, linked to a product, priced and reset. New positions get fixed defaults, and a product
 * link copies the product's text fields and prices onto the position. The reset methods restore
 * the same defaults that a new position starts with. For recalculation, the position's values are
 * copied into a separate data object, and the price, discount, quantity and margin fields are
 * copied back afterwards.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.DependentObjects;
using LorleRix.Backend;
using LorleRix.Backend.Server.Feature;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.DependentObjects
{
    public class OpportunityPositionHelperGw : OpportunityPositionHelperBase
    {
        /// <summary>
        /// Each of the four name properties casts a fixed string to FieldName, so the base class
        /// gets the discount and margin columns from the subclass rather than hard-coding them.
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

        /// <summary>
        /// The absolute margin uses the plain "MARGINALRETURN" name, while the relative one carries
        /// the RELATIVE suffix.
        /// </summary>
        public override FieldName MarginalReturnAbsoluteField
        {
            get { return (FieldName)"MARGINALRETURN"; }
        }

        public OpportunityPositionHelperGw(ISession session, ICoreDataObjectFactory coreDataObjectFactory, IBackend backend, IServerFeatureSet serverFeatureSet) : base(session, coreDataObjectFactory, backend, serverFeatureSet)
        {
        }

        /// <summary>
        /// Erstellt einen Baum aus Positionen.
        /// </summary>
        /// <param name="dependentObjects">Alle Positionen im Auftrag.</param>
        public override async Task<IOpportunityPositionTree> CreatePositionTreeAsync(ICoreDependentObjects dependentObjects)
        {
            // The tree is built over all dependent objects in the opportunity and shares the
            // helper's session.
            OpportunityPositionTreeGw tree = new OpportunityPositionTreeGw(Session, dependentObjects);
            // Initialization is awaited before returning, so callers never get a tree that is
            // still loading.
            await tree.InitializeAsync();

            return tree;
        }

        /// <summary>
        /// Befllte die Felder einer neuen zu erstellenden Position.
        /// </summary>
        /// <param name="positionDataObject">Datenobjekt der Position.</param>
        /// <param name="opportunityCoreDataObject">Opportunity, die die Position beinhaltet.</param>
        /// <param name="isGroup">Flag, welches anzeigt, ob die Position ein Produkt oder eine Produktgruppe ist.</param>
        protected override void PopulateEmptyPositionFields(IDataObject positionDataObject, ICoreDataObject opportunityCoreDataObject, bool isGroup)
        {
            // Every call generates a fresh GUID, so each new position gets its own identity.
            positionDataObject.SetField(FieldNames.Gguid, GUID.Generate().ToString());
            positionDataObject.SetField(FieldNames.OpportunityPosition.AdjustedPrice, decimal.Zero);
            // The currency comes from the parent opportunity through the base class's GetCurrency.
            positionDataObject.SetField(FieldNames.Currency, GetCurrency(opportunityCoreDataObject));
            positionDataObject.SetField(FieldNames.OpportunityPosition.Discount, decimal.Zero);
            positionDataObject.SetField(FieldNames.OpportunityPosition.DiscountAbsolute, decimal.Zero);
            positionDataObject.SetField(FieldNames.OpportunityPosition.MarginalReturn, decimal.Zero);
            // A relative margin of 100 matches what PopulatePriceFields computes for a zero price,
            // so an empty position is consistent with a zero-priced one.
            positionDataObject.SetField(FieldNames.OpportunityPosition.MarginalReturnRelative, 100m);
            // If the opportunity has no GGUID yet, the null-conditional leaves the link field null
            // instead of throwing.
            positionDataObject.SetField(FieldNames.OpportunityPosition.OpportunityGuid, opportunityCoreDataObject.GGUID?.ToString());
            positionDataObject.SetField(FieldNames.OpportunityPosition.OptionalPosition, false);
            positionDataObject.SetField(FieldNames.OpportunityPosition.ProductPrice, decimal.Zero);
            // A group starts with quantity 0 and a product position with quantity 1, for example
            // isGroup true gives 0.
            positionDataObject.SetField(FieldNames.OpportunityPosition.Quantity, isGroup ? decimal.Zero : decimal.One);
            positionDataObject.SetField(FieldNames.OpportunityPosition.TotalPrice, decimal.Zero);
            positionDataObject.SetField(FieldNames.OpportunityPosition.IsGroup, isGroup);
            // Unlike the other methods, this one writes through IDataObject.SetField, because it
            // fills a raw data object rather than a core data object.
            positionDataObject.SetField(FieldNames.OpportunityPosition.PositionInGroup, 0);
        }

        /// <summary>
        /// Setzt alle Felder aus dem Produkt in eine Position um.
        /// </summary>
        /// <param name="positionCoreDataObject">Die Position, die durch das Produkt verknpft wird.</param>
        /// <param name="productCoreDataObject">Das Produkt, welches mit der Position verknpft wird.</param>
        protected override void PopulateProductAssociationFields(IDependentCoreDataObject positionCoreDataObject, ICoreDataObject productCoreDataObject)
        {
            // The product's GUID becomes the link, and its Keyword field supplies the position's
            // product name.
            positionCoreDataObject[FieldNames.OpportunityPosition.ProductGuid].SetValue(productCoreDataObject.GGUID);
            positionCoreDataObject[FieldNames.OpportunityPosition.ProductName].SetValue(productCoreDataObject[FieldNames.Keyword].GetValue<string>());
            positionCoreDataObject[FieldNames.OpportunityPosition.ProductNumber].SetValue(productCoreDataObject[FieldNames.Product.Number].GetValue<string>());
            positionCoreDataObject[FieldNames.OpportunityPosition.ProductDescription].SetValue(productCoreDataObject[FieldNames.Product.Description].GetValue<string>());
            // Linking a product sets the quantity to 1, as ResetProductAssociationFields does.
            positionCoreDataObject[FieldNames.OpportunityPosition.Quantity].SetValue<decimal?>(decimal.One);
            positionCoreDataObject[FieldNames.OpportunityPosition.QuantityUnit].SetValue(productCoreDataObject[FieldNames.Product.QuantityUnit].GetValue<string>());
        }

        /// <summary>
        /// Setzt alle Felder der Position aufgrund der Produktpreise.
        /// </summary>
        /// <param name="positionCoreDataObject">Die Position, dessen Preis gesetzt wird.</param>
        /// <param name="productCoreDataObject">Das Produkt, welches die Preise in die Position liefern.</param>
        protected override void PopulatePriceFieldsFromProduct(IDependentCoreDataObject positionCoreDataObject, ICoreDataObject productCoreDataObject)
        {
            // A missing product price or purchase price becomes zero, so PopulatePriceFields never
            // receives null from this path.
            decimal productPrice = productCoreDataObject[FieldNames.Product.Price].GetValue<decimal?>() ?? decimal.Zero;
            decimal purchasePrice = productCoreDataObject[FieldNames.Product.PurchasePrice].GetValue<decimal?>() ?? decimal.Zero;
            PopulatePriceFields(positionCoreDataObject, productPrice, purchasePrice);
        }

        /// <summary>
        /// Setzt alle Felder der Position aufgrund der Produktpreise.
        /// </summary>
        /// <param name="positionCoreDataObject">Die Position, dessen Preis gesetzt wird.</param>
        protected override void PopulatePriceFields(IDependentCoreDataObject positionCoreDataObject, decimal? productPrice, decimal? purchasePrice)
        {
            // The factor turns the margin ratio into a percentage.
            int normalizeFactor = 100;
            // With lifted nullable arithmetic, if either price is null the margin is null, and so
            // is the relative margin.
            decimal? marginalReturn = productPrice - purchasePrice;

            // Example: price 200 and purchase 150 give margin 50 and relative margin 50 / 200 *
            // 100 = 25. A price of 0 takes the fixed 100 and avoids dividing by zero. A null price
            // is not equal to 0m, so it takes the division branch and yields null.
            decimal? marginalReturnRelative = productPrice != 0m ? marginalReturn / productPrice * normalizeFactor : 100m;

            // The adjusted price starts at the list price and the absolute discount at zero, while
            // the relative Discount field is left as it was.
            positionCoreDataObject[FieldNames.OpportunityPosition.AdjustedPrice].SetValue(productPrice);
            positionCoreDataObject[FieldNames.OpportunityPosition.DiscountAbsolute].SetValue<decimal?>(decimal.Zero);
            positionCoreDataObject[FieldNames.OpportunityPosition.MarginalReturn].SetValue(marginalReturn);
            positionCoreDataObject[FieldNames.OpportunityPosition.MarginalReturnRelative].SetValue(marginalReturnRelative);
            positionCoreDataObject[FieldNames.OpportunityPosition.ProductPrice].SetValue(productPrice);
            // The total price is set to the unit price as given, without using the position's
            // current quantity.
            positionCoreDataObject[FieldNames.OpportunityPosition.TotalPrice].SetValue(productPrice);
        }

        /// <summary>
        /// Setzt alle Felder der Position, welche aus dem Produkt stammen zurck.
        /// </summary>
        protected override void ResetProductAssociationFields(IDependentCoreDataObject positionCoreDataObject)
        {
            // Clears the product reference along with the product's text data.
            positionCoreDataObject[FieldNames.OpportunityPosition.ProductGuid].SetValue<GUID>(null);
            // The remaining product text fields and the quantity unit are cleared, so no stale
            // product data stays on the unlinked position.
            positionCoreDataObject[FieldNames.OpportunityPosition.ProductName].SetValue<string>(null);
            positionCoreDataObject[FieldNames.OpportunityPosition.ProductNumber].SetValue<string>(null);
            positionCoreDataObject[FieldNames.OpportunityPosition.ProductDescription].SetValue<string>(null);
            positionCoreDataObject[FieldNames.OpportunityPosition.Quantity].SetValue<decimal?>(decimal.One);
            positionCoreDataObject[FieldNames.OpportunityPosition.QuantityUnit].SetValue<string>(null);
        }

        /// <summary>
        /// Setzt alle Felder der Position, welche aus dem Preis stammen zurck.
        /// </summary>
        protected override void ResetPriceFields(IDependentCoreDataObject positionCoreDataObject)
        {
            // These values equal the defaults from PopulateEmptyPositionFields, so a reset
            // position matches a new one. The relative Discount field is not touched.
            positionCoreDataObject[FieldNames.OpportunityPosition.AdjustedPrice].SetValue<decimal?>(decimal.Zero);
            positionCoreDataObject[FieldNames.OpportunityPosition.DiscountAbsolute].SetValue<decimal?>(decimal.Zero);
            positionCoreDataObject[FieldNames.OpportunityPosition.MarginalReturn].SetValue<decimal?>(decimal.Zero);
            positionCoreDataObject[FieldNames.OpportunityPosition.MarginalReturnRelative].SetValue<decimal?>(100m);
            positionCoreDataObject[FieldNames.OpportunityPosition.ProductPrice].SetValue<decimal?>(decimal.Zero);
            positionCoreDataObject[FieldNames.OpportunityPosition.TotalPrice].SetValue<decimal?>(decimal.Zero);
        }

        /// <summary>
        /// The names are yielded lazily, each time the sequence is enumerated. TotalPrice is absent
        /// from this list even though it is sent to and copied back from the recalculation.
        /// </summary>
        protected override IEnumerable<FieldName> RecalculationReadonlyFieldNames
        {
            get
            {
                yield return FieldNames.OpportunityPosition.ProductPrice;
                yield return FieldNames.OpportunityPosition.AdjustedPrice;
                yield return FieldNames.OpportunityPosition.Discount;
                yield return FieldNames.OpportunityPosition.DiscountAbsolute;
                yield return FieldNames.OpportunityPosition.Quantity;
                yield return FieldNames.OpportunityPosition.MarginalReturnRelative;
                yield return FieldNames.OpportunityPosition.MarginalReturn;
            }
        }

        protected override void SetRecalculationDataObjectFields(IDependentCoreDataObject positionCoreDataObject, IDataObject recalculationDataObject)
        {
            // ProductGuid and Currency are sent as strings to give the recalculation its context,
            // but CopyRecalculatedFieldValues does not read them back.
            SetRecalculationStringField(positionCoreDataObject, recalculationDataObject, FieldNames.OpportunityPosition.ProductGuid);
            // The decimal fields go out in the same order in which they are copied back.
            SetRecalculationDecimalField(positionCoreDataObject, recalculationDataObject, FieldNames.OpportunityPosition.ProductPrice);
            SetRecalculationDecimalField(positionCoreDataObject, recalculationDataObject, FieldNames.OpportunityPosition.AdjustedPrice);
            SetRecalculationDecimalField(positionCoreDataObject, recalculationDataObject, FieldNames.OpportunityPosition.Discount);
            SetRecalculationDecimalField(positionCoreDataObject, recalculationDataObject, FieldNames.OpportunityPosition.DiscountAbsolute);
            SetRecalculationDecimalField(positionCoreDataObject, recalculationDataObject, FieldNames.OpportunityPosition.Quantity);
            SetRecalculationDecimalField(positionCoreDataObject, recalculationDataObject, FieldNames.OpportunityPosition.MarginalReturnRelative);
            SetRecalculationDecimalField(positionCoreDataObject, recalculationDataObject, FieldNames.OpportunityPosition.MarginalReturn);
            SetRecalculationDecimalField(positionCoreDataObject, recalculationDataObject, FieldNames.OpportunityPosition.TotalPrice);
            SetRecalculationStringField(positionCoreDataObject, recalculationDataObject, FieldNames.Currency);
        }

        /// <summary>
        /// The recalculated values are written back onto the position for the eight numeric fields,
        /// the same set that SetRecalculationDataObjectFields sent out as decimals.
        /// </summary>
        protected override void CopyRecalculatedFieldValues(IDependentCoreDataObject positionCoreDataObject, IDataObject recalculationDataObject)
        {
            CopyRecalculatedFieldValue(positionCoreDataObject, recalculationDataObject, FieldNames.OpportunityPosition.ProductPrice);
            CopyRecalculatedFieldValue(positionCoreDataObject, recalculationDataObject, FieldNames.OpportunityPosition.AdjustedPrice);
            CopyRecalculatedFieldValue(positionCoreDataObject, recalculationDataObject, FieldNames.OpportunityPosition.Discount);
            CopyRecalculatedFieldValue(positionCoreDataObject, recalculationDataObject, FieldNames.OpportunityPosition.DiscountAbsolute);
            CopyRecalculatedFieldValue(positionCoreDataObject, recalculationDataObject, FieldNames.OpportunityPosition.Quantity);
            CopyRecalculatedFieldValue(positionCoreDataObject, recalculationDataObject, FieldNames.OpportunityPosition.MarginalReturnRelative);
            CopyRecalculatedFieldValue(positionCoreDataObject, recalculationDataObject, FieldNames.OpportunityPosition.MarginalReturn);
            // TotalPrice is copied back last, after the fields it is presumably derived from, and
            // it is the one returned field not named in RecalculationReadonlyFieldNames.
            CopyRecalculatedFieldValue(positionCoreDataObject, recalculationDataObject, FieldNames.OpportunityPosition.TotalPrice);
        }
    }
}
