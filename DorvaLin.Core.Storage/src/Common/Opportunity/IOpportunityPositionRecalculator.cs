/*
 * Declares synchronous recalculation of an opportunity position after one field changes, returning
 * an IDataObject. Variants add a purchase price, a different-currency mode, or a quantity change
 * with an optional custom price and rebate.
 */
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Common.Opportunity
{
	public interface IOpportunityPositionRecalculator
	{
		IDataObject RecalculatePosition(IDataObject initialPositionItem, FieldName changedField, decimal newValue);
		IDataObject RecalculatePositionWithDifferentCurrency(IDataObject initialPositionItem, FieldName changedField, decimal newValue);
		IDataObject RecalculateProductPosition(IDataObject initialPositionItem, FieldName changedField, decimal newValue, decimal productPurchasePrice);
		IDataObject RecalculateQuantityWithSalesObjects(IDataObject initialPositionItem, decimal newQuantity, decimal productPurchasePrice, decimal? customPrice = null, decimal? customRebate = null);
	}
}
