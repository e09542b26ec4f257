/*
 * Registers the UpdateSummary field handler for Expenses on the Open backend only, pointing the
 * user-and-timestamp base handler at UpdateUser and UpdateTimestamp. The class adds no logic of
 * its own; the base handler receives the date formatter and these two field names.
 */
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Formatting.Date;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
  [VirtualFieldHandler(Backend = LorleRix.Backend.Server.XrmBackend.Open)]
  public class ExpensesUpdateSummaryFieldHandlerOpen
      : AbstractUserAndTimestampFieldHandler
  {
    public override ObjectTypeName ObjectTypeName
    {
      get
      {
        return ObjectTypeNames.Expenses;
      }
    }

    public override FieldName FieldName
    {
      get
      {
        return FieldNames.UpdateSummary;
      }
    }

    protected override FieldName UserFieldName
    {
      get
      {
        return FieldNames.UpdateUser;
      }
    }

    protected override FieldName TimestampFieldName
    {
      get
      {
        return FieldNames.UpdateTimestamp;
      }
    }

    public ExpensesUpdateSummaryFieldHandlerOpen(IDateFormatter dateFormatter)
        : base(dateFormatter)
    {
    }
  }
}
