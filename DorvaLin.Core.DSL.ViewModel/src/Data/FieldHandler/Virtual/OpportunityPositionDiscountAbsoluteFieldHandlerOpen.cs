/*
 * Computes the absolute discount REBATEABSOLUTE of an OpportunityPosition on the Open backend as
 * the list price PRODUCTPRICE minus the selling price ADJUSTEDPRICE.
 */
using LorleRix.DomainEntity;
using DorvaLin.Core.Framework.Data.FieldHandler;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
  [VirtualFieldHandler(Backend = LorleRix.Backend.Server.XrmBackend.Open)]
  public class OpportunityPositionDiscountAbsoluteFieldHandlerOpen
      : ComputedFieldHandler<decimal?>
  {
    public override ObjectTypeName ObjectTypeName
    {
      get
      {
        return ObjectTypeNames.OpportunityPosition;
      }
    }

    public override FieldName FieldName
    {
      get
      {
        return (FieldName)"REBATEABSOLUTE";
      }
    }

    protected override decimal? GetValue(IDataObject dataObject, IDependentFields dependentFields)
    {
      decimal? listPrice = dependentFields.GetValue<decimal?>((FieldName)"PRODUCTPRICE");
      decimal? sellingPrice = dependentFields.GetValue<decimal?>((FieldName)"ADJUSTEDPRICE");
      // Returns null when either price is missing, rather than treating the missing price as zero.
      if (listPrice == null || sellingPrice == null)
      {
        return null;
      }

      // For example, a list price of 120 and a selling price of 100 give 20; a selling price above
      // the list price gives a negative result.
      return listPrice - sellingPrice;
    }

    public override DependentDataReferences Dependencies { get; } = DependentDataReferences.WithFields(
        (FieldName)"PRODUCTPRICE",
        (FieldName)"ADJUSTEDPRICE");
  }
}
