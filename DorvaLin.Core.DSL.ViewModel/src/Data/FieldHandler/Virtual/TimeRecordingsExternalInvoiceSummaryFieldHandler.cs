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
    public class TimeRecordingsExternalInvoiceSummaryFieldHandler : AbstractUserAndTimestampFieldHandler
    {
        /// <inheritdoc />
        public override ObjectTypeName ObjectTypeName => ObjectTypeNames.TimeRecord;

        /// <inheritdoc />
        public override FieldName FieldName => FieldNames.TimeRecord.ExternalInvoiceSummary;
        
        /// <inheritdoc />
        protected override FieldName UserFieldName { get; } = FieldNames.TimeRecord.ExternalInvoiceUser;

        /// <inheritdoc />
        protected override FieldName TimestampFieldName { get; } = FieldNames.TimeRecord.ExternalInvoiceTimestamp;
        /// <summary>
        /// Constructor.
        /// </summary>
        public TimeRecordingsExternalInvoiceSummaryFieldHandler(IDateFormatter dateFormatter) : base(dateFormatter)
        {
        }
    }
}
