/*
 * Computes the default icon URL for TASK objects, choosing the ticket variant when the task's
 * ticket flag is set.
 */
using System.Collections.Generic;
using DorvaLin.Core.Framework.Data.FieldHandler;
using DorvaLin.Core.DSL.ViewModel.Resource;
using LorleRix.DomainEntity;
using LorleRix.Backend.Interface.Server;

namespace DorvaLin.Core.DSL.ViewModel.Data.FieldHandler.Virtual
{
    [VirtualFieldHandler(ServerConstraint = ServerConstraint.Gw)]
    public sealed class TaskIconFieldHandler : ComputedFieldHandler<string>
    {
        private const string TicketLinkType = "ticket";

        public override ObjectTypeName ObjectTypeName => LorleRix.DomainEntity.ObjectTypeNames.Task;
        public override FieldName FieldName => LorleRix.DomainEntity.FieldNames.DefaultIcon;

        /// <summary>
        /// Initialized once per instance and returned on every read. It lists the ticket flag, the
        /// only dependent field GetValue reads.
        /// </summary>
        public override IEnumerable<FieldName> DependentFieldNames { get; } = new[]
        {
            LorleRix.DomainEntity.FieldNames.Task.Ticket
        };

        /// <summary>
        /// The icon URL is built from the data object's own ObjectTypeName, and a false ticket flag
        /// falls back to the overload without a link type.
        /// </summary>
        protected override string GetValue(IDataObject dataObject, IDependentFields dependentFields)
        {
            if (dependentFields.GetValue<bool>(LorleRix.DomainEntity.FieldNames.Task.Ticket))
                return IconReferenceUrls.GenerateObjectTypeIconUrl(dataObject.ObjectTypeName, TicketLinkType);

            return IconReferenceUrls.GenerateObjectTypeIconUrl(dataObject.ObjectTypeName);
        }
    }
}
