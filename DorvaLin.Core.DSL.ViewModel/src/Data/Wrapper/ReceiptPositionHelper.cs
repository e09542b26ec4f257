/*
 * Replaces opportunity position field names with receipt fields and builds receipt position trees,
 * returning each tree only after its InitializeAsync completes. Receipts supply null for both
 * marginal return fields, so callers must handle a null field name.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data.DependentObjects;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Wrapper
{
	public class ReceiptPositionHelper : PositionHelperBase, IReceiptPositionHelper
	{
		public async Task<IReceiptPositionTree> CreatePositionTreeAsync(ICoreDependentObjects dependentObjects)
		{
			var receiptPositionTree = new ReceiptPositionTree(dependentObjects);
			await receiptPositionTree.InitializeAsync();
			return receiptPositionTree;
		}

		public override FieldName ProductNameField => FieldNames.Receipt.Keyword;
		public override FieldName QuantityField => FieldNames.Receipt.Amount;
		public override FieldName QuantityUnitField => (FieldName)"QUANTITYUNIT";
		public override FieldName DiscountRelativeField => (FieldName)"RABATTRELATIV";
		public override FieldName DiscountAbsoluteField => (FieldName)"DISCOUNTNETTOPRICE";
		public override FieldName ProductNumberField => (FieldName)"BPRNUMBER";
		public override FieldName ProductPriceField => (FieldName)"SINGLENETTOPRICE";
		public override FieldName TotalPriceField => (FieldName)"TOTALNETTOPRICE";
		public override FieldName MarginalReturnRelativeField => null;
		public override FieldName MarginalReturnAbsoluteField => null;
	}
}
