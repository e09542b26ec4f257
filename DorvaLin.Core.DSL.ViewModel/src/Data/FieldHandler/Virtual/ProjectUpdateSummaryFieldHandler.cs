/*
 * Provides the project update summary field on the Open backend. It names the update user and
 * update timestamp fields as sources for AbstractUserAndTimestampFieldHandler. The injected date
 * formatter is passed to that base class unchanged.
 */
using DorvaLin.Core.Framework.Data.Formatting.Date;
using LorleRix.DomainEntity;
using VirtualFieldHandlerAttribute = DorvaLin.Core.Framework.Data.FieldHandler.VirtualFieldHandlerAttribute;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    [VirtualFieldHandler(Backend = LorleRix.Backend.Server.XrmBackend.Open)]
    public class ProjectUpdateSummaryFieldHandler : AbstractUserAndTimestampFieldHandler
    {
        public ProjectUpdateSummaryFieldHandler(IDateFormatter dateFormatter) : base(dateFormatter)
        {
        }

        public override ObjectTypeName ObjectTypeName => ObjectTypeNames.Project;
        public override FieldName FieldName => FieldNames.UpdateSummary;
        protected override FieldName UserFieldName { get; } = FieldNames.UpdateUser;
        protected override FieldName TimestampFieldName { get; } = FieldNames.UpdateTimestamp;
    }
}
