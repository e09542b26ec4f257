/*
 * Computes the default icon of tasks on the Gw backend. Tasks flagged as tickets get the
 * object-type icon with the ticket variant, and all others get the plain object-type icon. The
 * ticket flag is declared as the handler's only dependency.
 */
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Common.Resources;
using DorvaLin.Core.Framework.Data.FieldHandler;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    [VirtualFieldHandler(Backend = XrmBackend.Gw)]
    public sealed class TaskIconFieldHandlerGw : ComputedFieldHandler<string>
    {
        public override ObjectTypeName ObjectTypeName => ObjectTypeNames.Task;
        public override FieldName FieldName => FieldNames.DefaultIcon;

        protected override string GetValue(IDataObject dataObject, IDependentFields dependentFields)
        {
            var isTicket = dependentFields.GetValue<bool?>(FieldNames.Task.Ticket) == true;
            // A null flag counts as not a ticket.
            return isTicket
                ? CrossIconUrls.CreateObjectTypeIconUrl(dataObject.ObjectTypeName, "ticket")
                : CrossIconUrls.CreateObjectTypeIconUrl(dataObject.ObjectTypeName, null);
        }

        public override DependentDataReferences Dependencies { get; } = DependentDataReferences.WithFields(
            FieldNames.Task.Ticket);
    }
}
