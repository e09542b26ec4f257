/*
 * Supplies the field names used for position data, with opportunity position fields as defaults.
 * Subclasses may override the virtual names and must supply the quantity unit, discount and
 * marginal return fields. The adjusted price and both currency names cannot be overridden. The two
 * ProductObject names are literal field names rather than FieldNames entries.
 */
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Wrapper
{
	public abstract class PositionHelperBase : IPositionHelper
	{
		public virtual FieldName ProductNameField => FieldNames.Opportunity.Position.ProductName;
		public virtual FieldName ProductNumberField => FieldNames.Opportunity.Position.ProductNumber;
		public virtual FieldName QuantityField => FieldNames.Opportunity.Position.Quantity;
		public virtual FieldName ProductPriceField => FieldNames.Opportunity.Position.ProductPrice;
		public FieldName AdjustedPriceField => FieldNames.Opportunity.Position.AdjustedPrice;
		public virtual FieldName TotalPriceField => FieldNames.Opportunity.Position.TotalPrice;
		public FieldName CurrencyNatField => FieldNames.Opportunity.Position.CurrencyNat;
		public FieldName ProductObjectCurrencyNatField => (FieldName)"CURRENCYNAT";
		public FieldName ProductObjectPriceField => (FieldName)"PRICE";
		public abstract FieldName QuantityUnitField { get; }
		public abstract FieldName DiscountRelativeField { get; }
		public abstract FieldName DiscountAbsoluteField { get; }
		public abstract FieldName MarginalReturnRelativeField { get; }
		public abstract FieldName MarginalReturnAbsoluteField { get; }
	}
}
