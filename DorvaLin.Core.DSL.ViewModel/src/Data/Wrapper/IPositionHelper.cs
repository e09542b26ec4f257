/*
 * Field names a position helper uses for product, quantity, discount, price, currency and margin
 * values, plus a typed variant that builds the matching position tree.
 */
#pragma warning disable CS1591

using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data.DependentObjects;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Wrapper
{
    public interface IPositionHelper
    {
        FieldName ProductNameField { get; }
        FieldName ProductNumberField { get; }
        FieldName QuantityField { get; }
        FieldName QuantityUnitField { get; }
        /// <summary>
        /// Relative and absolute discounts, like margins, use separate fields.
        /// </summary>
        FieldName DiscountRelativeField { get; }
        FieldName DiscountAbsoluteField { get; }
        FieldName ProductPriceField { get; }
        FieldName AdjustedPriceField { get; }
        FieldName TotalPriceField { get; }
        FieldName CurrencyNatField { get; }
        FieldName MarginalReturnRelativeField { get; }
        FieldName MarginalReturnAbsoluteField { get; }
    }

    /// <summary>
    /// T fixes the tree type built from a set of core dependent objects, for example
    /// IOpportunityPositionTree.
    /// </summary>
    public interface IPositionHelper<T> : IPositionHelper where T : IDependentObjectTree
    {
        Task<T> CreatePositionTreeAsync(ICoreDependentObjects dependentObjects);
    }
}
