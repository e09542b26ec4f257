/*
 * Supplies the field names that position code uses for product, quantity, price and currency
 * values on a position and on its product object. Subclasses may override the virtual names,
 * cannot change the non-virtual ones, and must provide the unit, discount and marginal-return
 * fields.
 */
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.DependentObjects
{
    public abstract class PositionHelperBase : IPositionHelper
    {
        public virtual FieldName ProductNameField => (FieldName) "PRODUCTNAME";

        public virtual FieldName ProductNumberField => (FieldName) "PRODUCTNUMBER";

        public virtual FieldName QuantityField => (FieldName) "QUANTITY";

        public virtual FieldName ProductPriceField => (FieldName) "PRODUCTPRICE";

        public FieldName AdjustedPriceField => (FieldName) "ADJUSTEDPRICE";

        public virtual FieldName TotalPriceField => (FieldName) "TOTALPRICE";

        public FieldName CurrencyNatField => (FieldName) "CURRENCYNAT";

        /// <summary>
        /// The position and the product object share one currency field name.
        /// </summary>
        public FieldName ProductObjectCurrencyNatField => (FieldName) "CURRENCYNAT";

        public FieldName ProductObjectPriceField => (FieldName) "PRICE";

        public abstract FieldName QuantityUnitField { get; }

        public abstract FieldName DiscountRelativeField { get; }

        public abstract FieldName DiscountAbsoluteField { get; }

        public abstract FieldName MarginalReturnRelativeField { get; }

        public abstract FieldName MarginalReturnAbsoluteField { get; }
    }
}
