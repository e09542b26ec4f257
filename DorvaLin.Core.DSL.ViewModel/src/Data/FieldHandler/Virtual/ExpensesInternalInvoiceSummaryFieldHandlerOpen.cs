/*
 * Exposes an internal invoice summary field for expenses on the Open backend by pointing the
 * shared user-and-timestamp base handler at the internal invoice user and timestamp fields. The
 * names are literal strings cast to FieldName, so renaming those fields elsewhere will not update
 * them here.
 */
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Framework.Data.Formatting.Date;

using LorleRix.Backend.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    [VirtualFieldHandler(Backend = XrmBackend.Open)]
    public class ExpensesInternalInvoiceSummaryFieldHandlerOpen : AbstractUserAndTimestampFieldHandler
    {
        public override ObjectTypeName ObjectTypeName => ObjectTypeNames.Expenses;

        public override FieldName FieldName => (FieldName)"INTERNALINVOICESUMMARY";

        protected override FieldName UserFieldName => (FieldName)"INTERNALINVOICEUSER";

        protected override FieldName TimestampFieldName => (FieldName)"INTERNALINVOICETIMESTAMP";

        public ExpensesInternalInvoiceSummaryFieldHandlerOpen(IDateFormatter dateFormatter) : base(dateFormatter)
        {
        }
    }
}
