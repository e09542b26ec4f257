/*
 * Supplies the receipt-specific field names that PositionHelperBase works with and creates receipt
 * position trees, handing them out only after their asynchronous initialization.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.DependentObjects;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.DependentObjects
{
    public class ReceiptPositionHelper : PositionHelperBase, IReceiptPositionHelper
    {
        public async Task<IReceiptPositionTree> CreatePositionTreeAsync(ICoreDependentObjects dependentObjects)
        {
            var positionTree = new ReceiptPositionTree(dependentObjects);
            // Callers receive the tree only after InitializeAsync has completed.
            await positionTree.InitializeAsync();
            return positionTree;
        }

        public override FieldName ProductNameField => (FieldName) "KEYWORD";
        public override FieldName QuantityField => (FieldName) "AMOUNT";
        public override FieldName QuantityUnitField => (FieldName) "QUANTITYUNIT";
        public override FieldName DiscountRelativeField => (FieldName) "RABATTRELATIV";
        public override FieldName DiscountAbsoluteField => (FieldName) "DISCOUNTNETTOPRICE";
        public override FieldName ProductNumberField => (FieldName) "BPRNUMBER";
        public override FieldName ProductPriceField => (FieldName) "SINGLENETTOPRICE";
        public override FieldName TotalPriceField => (FieldName) "TOTALNETTOPRICE";

        /// <summary>
        /// Receipt positions map no field to the marginal return values, so both names are null.
        /// </summary>
        public override FieldName MarginalReturnRelativeField => null;
        public override FieldName MarginalReturnAbsoluteField => null;
    }
}
