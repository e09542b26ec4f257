using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Data.Formatting.Date;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;

// ReSharper disable once CheckNamespace
namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    /// <summary>
    /// Field handler which generates a summary of the TimeRecording Object.
    /// </summary>
    [VirtualFieldHandler]
    public class TimeRecordingsUpdateSummaryFieldHandler : AbstractUserAndTimestampFieldHandler
    {
        /// <inheritdoc />
        public override ObjectTypeName ObjectTypeName => ObjectTypeNames.TimeRecord;

        /// <inheritdoc />
        public override FieldName FieldName => FieldNames.UpdateSummary;
        
        /// <inheritdoc />
        protected override FieldName UserFieldName { get; } = FieldNames.UpdateUser;

        /// <inheritdoc />
        protected override FieldName TimestampFieldName { get; } = FieldNames.UpdateTimestamp;

        /// <summary>
        /// Constructor.
        /// </summary>
        public TimeRecordingsUpdateSummaryFieldHandler(IDateFormatter dateFormatter) : base(dateFormatter)
        {
        }
    }
}
