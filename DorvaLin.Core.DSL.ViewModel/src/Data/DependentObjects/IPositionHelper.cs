/*
 * Position helper contracts: the non-generic interface names the field holding each position
 * value, such as product, quantity, discount, prices, currency and marginal return, and the
 * generic one adds asynchronous creation of a position tree of type T from a set of dependent
 * objects.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data.DependentObjects;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.DependentObjects
{
    public interface IPositionHelper<T> : IPositionHelper
        where T : IDependentObjectTree
    {
        Task<T> CreatePositionTreeAsync(ICoreDependentObjects dependentObjects);
    }

    public interface IPositionHelper
    {
        FieldName ProductNameField { get; }
        FieldName ProductNumberField { get; }
        FieldName QuantityField { get; }
        FieldName QuantityUnitField { get; }
        FieldName DiscountRelativeField { get; }
        FieldName DiscountAbsoluteField { get; }
        FieldName ProductPriceField { get; }
        FieldName AdjustedPriceField { get; }
        FieldName TotalPriceField { get; }
        FieldName CurrencyNatField { get; }
        FieldName MarginalReturnRelativeField { get; }
        FieldName MarginalReturnAbsoluteField { get; }
    }
}
