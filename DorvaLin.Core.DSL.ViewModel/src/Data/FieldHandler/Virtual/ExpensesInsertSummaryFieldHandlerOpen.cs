/*
 * Exposes the insert summary field for expenses on the Open backend. It points the shared
 * user-and-timestamp base handler at the standard insert user and insert timestamp fields. The
 * base class builds the value, using the date formatter passed in through the constructor.
 */
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Formatting.Date;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    [VirtualFieldHandler(Backend = XrmBackend.Open)]
    public class ExpensesInsertSummaryFieldHandlerOpen : AbstractUserAndTimestampFieldHandler
    {
        public override ObjectTypeName ObjectTypeName => ObjectTypeNames.Expenses;

        public override FieldName FieldName => FieldNames.InsertSummary;

        protected override FieldName UserFieldName { get; } = FieldNames.InsertUser;

        protected override FieldName TimestampFieldName { get; } = FieldNames.InsertTimestamp;

        public ExpensesInsertSummaryFieldHandlerOpen(IDateFormatter dateFormatter) : base(dateFormatter)
        {
        }
    }
}
