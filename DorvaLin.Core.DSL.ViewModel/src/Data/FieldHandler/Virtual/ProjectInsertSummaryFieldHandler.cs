/*
 * Provides the project insert summary field on the Open backend. It names the insert user and
 * insert timestamp fields as sources for AbstractUserAndTimestampFieldHandler. The injected date
 * formatter is passed to that base class unchanged.
 */
using DorvaLin.Core.Framework.Data.Formatting.Date;
using LorleRix.DomainEntity;
using VirtualFieldHandlerAttribute = DorvaLin.Core.Framework.Data.FieldHandler.VirtualFieldHandlerAttribute;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    [VirtualFieldHandler(Backend = LorleRix.Backend.Server.XrmBackend.Open)]
    public class ProjectInsertSummaryFieldHandler : AbstractUserAndTimestampFieldHandler
    {
        public ProjectInsertSummaryFieldHandler(IDateFormatter dateFormatter) : base(dateFormatter)
        {
        }

        public override ObjectTypeName ObjectTypeName => ObjectTypeNames.Project;
        public override FieldName FieldName => FieldNames.InsertSummary;
        protected override FieldName UserFieldName { get; } = FieldNames.InsertUser;
        protected override FieldName TimestampFieldName { get; } = FieldNames.InsertTimestamp;
    }
}
