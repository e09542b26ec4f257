/*
 * Fills the insert summary field of tasks by handing the insert user and insert timestamp field
 * names to AbstractUserAndTimestampFieldHandler, which holds the logic. The date formatter is
 * passed through to its base constructor.
 */
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Formatting.Date;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    [VirtualFieldHandler]
    public class TaskInsertSummaryFieldHandler : AbstractUserAndTimestampFieldHandler
    {
        public override ObjectTypeName ObjectTypeName => ObjectTypeNames.Task;
        public override FieldName FieldName => FieldNames.InsertSummary;
        protected override FieldName UserFieldName { get; } = FieldNames.InsertUser;
        protected override FieldName TimestampFieldName { get; } = FieldNames.InsertTimestamp;

        public TaskInsertSummaryFieldHandler(IDateFormatter dateFormatter) : base(dateFormatter)
        {
        }
    }
}
