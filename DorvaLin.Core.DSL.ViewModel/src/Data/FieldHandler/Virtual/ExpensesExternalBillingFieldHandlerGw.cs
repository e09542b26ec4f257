/*
 * Configures the shared Gw billing handler for the external billing of expenses. The external
 * billed timestamp is the value to format, the external billed user supplies the user, and a
 * resource string supplies the display name. The building of the value is left to
 * AbstractBillingFieldHandlerGw, which receives the date formatter through the constructor.
 */
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Data.Formatting.Date;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    [VirtualFieldHandler(Backend = XrmBackend.Gw)]
    public sealed class ExpensesExternalBillingFieldHandlerGw : AbstractBillingFieldHandlerGw
    {
        public override ObjectTypeName ObjectTypeName { get; } = ObjectTypeNames.Expenses;

        public override FieldName FieldName { get; } = FieldNames.Expenses.ExternalBilling;

        protected override FieldName ToBeFormattedFieldName { get; } = FieldNames.Expenses.ExternalBilledTimestamp;

        protected override FieldName UserFieldName { get; } = FieldNames.Expenses.ExternalBilledUser;

        protected override string DisplayName { get; } = Strings.ExpensesExternalBillingFieldDisplayName;

        public ExpensesExternalBillingFieldHandlerGw(IDateFormatter dateFormatter)
            : base(dateFormatter)
        {
        }
    }
}
