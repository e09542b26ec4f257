/*
 * Configures the shared Gw billing handler for the internal billing of expenses. The internal
 * billed timestamp is the value to format, the internal billed user supplies the user, and a
 * resource string supplies the display name. AbstractBillingFieldHandlerGw builds the value with
 * the date formatter handed over by the constructor.
 */
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Data.Formatting.Date;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    [VirtualFieldHandler(Backend = XrmBackend.Gw)]
    public sealed class ExpensesInternalBillingFieldHandlerGw : AbstractBillingFieldHandlerGw
    {
        public override ObjectTypeName ObjectTypeName { get; } = ObjectTypeNames.Expenses;

        public override FieldName FieldName { get; } = FieldNames.Expenses.InternalBilling;

        protected override FieldName ToBeFormattedFieldName { get; } = FieldNames.Expenses.InternalBilledTimestamp;

        protected override FieldName UserFieldName { get; } = FieldNames.Expenses.InternalBilledUser;

        protected override string DisplayName { get; } = Strings.ExpensesInternalBillingFieldDisplayName;

        public ExpensesInternalBillingFieldHandlerGw(IDateFormatter dateFormatter) : base(dateFormatter)
        {
        }
    }
}
