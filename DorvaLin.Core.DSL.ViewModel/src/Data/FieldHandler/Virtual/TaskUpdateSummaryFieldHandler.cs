/*
 * Fills the update summary field of tasks by handing the update user and update timestamp field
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
    public class TaskUpdateSummaryFieldHandler : AbstractUserAndTimestampFieldHandler
    {
        public override ObjectTypeName ObjectTypeName => ObjectTypeNames.Task;
        public override FieldName FieldName => FieldNames.UpdateSummary;
        protected override FieldName UserFieldName { get; } = FieldNames.UpdateUser;
        protected override FieldName TimestampFieldName { get; } = FieldNames.UpdateTimestamp;

        public TaskUpdateSummaryFieldHandler(IDateFormatter dateFormatter) : base(dateFormatter)
        {
        }
    }
}
