/*
 * Keeps a ticket task's service level in step with its service-agreement link while the task is
 * being edited. When a task is set and it is an editing object flagged as a ticket with a link
 * value, a handler is attached to that link's Changed event. Additions and removals are each
 * handed to the event's deferral as async work. An added link copies the linked agreement's
 * service level onto the task. A removed link clears the service level and, unless the change is
 * batched or the session's ticket settings say otherwise, also removes the task's product-usage
 * link.
 */
using System;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Linking;
using DorvaLin.Core.Framework.Data.Listener;
using DorvaLin.Core.Framework.Data.ValueType;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    [CoreDataObjectListener("TASK")]
    public class TaskTicketServiceAgreementListener : CoreDataObjectListenerBase
    {
        private readonly ISession _session;

        public TaskTicketServiceAgreementListener(ISession session)
        {
            _session = session;
        }

        public override void OnDataObjectSet(DorvaLin.Core.Framework.Data.ICoreDataObject coreDataObject)
        {
            if (!coreDataObject.IsEditingObject)
                return;

            // A null ticket flag counts as false, so only tasks explicitly marked as tickets get
            // the handler.
            if (!coreDataObject[LorleRix.DomainEntity.FieldNames.Task.Ticket].GetValue<bool?>().GetValueOrDefault())
                return;

            if (!(coreDataObject[LorleRix.DomainEntity.FieldNames.Task.ServiceAgreementLink].GetValue<ILinkValue>() is ILinkValue serviceAgreementLinkValue))
                return;

            // The handler sits on the link value itself, and the event hands it the task object,
            // so the handler needs no stored reference to the task.
            serviceAgreementLinkValue.Changed += OnServiceAgreementLinkChanged;
        }

        private void OnServiceAgreementLinkChanged(DorvaLin.Core.Framework.Data.ICoreDataObject coreDataObject, DorvaLin.Core.Framework.Data.Linking.CoreLinkChangedEventArgs eventArgs)
        {
            // The two checks are independent, and a change that is neither Removed nor Added does
            // nothing; the async work is given to the event args as a deferral.
            if (eventArgs.Change == DorvaLin.Core.Framework.Data.Linking.CoreLinkChange.Removed)
            {
                eventArgs.ExecuteDeferral(() => HandleServiceAgreementLinkRemovedAsync(coreDataObject, eventArgs));
            }

            if (eventArgs.Change == DorvaLin.Core.Framework.Data.Linking.CoreLinkChange.Added)
            {
                eventArgs.ExecuteDeferral(() => HandleServiceAgreementLinkAddedAsync(coreDataObject));
            }
        }

        private async Task HandleServiceAgreementLinkAddedAsync(DorvaLin.Core.Framework.Data.ICoreDataObject coreDataObject)
        {
            // The link is read again from the task rather than taken from the event, so whatever
            // link is current is used; a null link means nothing is copied.
            var serviceAgreementTask = await coreDataObject[LorleRix.DomainEntity.FieldNames.Task.ServiceAgreementLink].GetValue<ILinkValue>().GetLinkAsync();
            if (serviceAgreementTask == null)
                return;

            var serviceAgreementDataObject = await serviceAgreementTask.GetTargetCoreDataObjectAsync();
            if (serviceAgreementDataObject == null)
                return;

            var serviceLevelField = serviceAgreementDataObject[LorleRix.DomainEntity.FieldNames.ServiceAgreement.ServiceLevel];
            // The value passes through as object, so its type is copied unchanged onto the task's
            // field of the same ServiceAgreement name.
            coreDataObject[LorleRix.DomainEntity.FieldNames.ServiceAgreement.ServiceLevel].SetValue<object>(serviceLevelField.GetValue<object>());
        }

        private async Task HandleServiceAgreementLinkRemovedAsync(DorvaLin.Core.Framework.Data.ICoreDataObject coreDataObject, DorvaLin.Core.Framework.Data.Linking.CoreLinkChangedEventArgs eventArgs)
        {
            // The clear comes first, so the service level is emptied even when a check below
            // returns early.
            coreDataObject[LorleRix.DomainEntity.FieldNames.ServiceAgreement.ServiceLevel].SetValue<object>(null);

            // For batched changes only the clear happens and the product-usage link is kept.
            if (eventArgs.Batched)
                return;

            if (_session.Settings.Ticket.ProductUsageFilterDisabled)
                return;

            // Both settings must allow it: the product-usage filter is not disabled and customer
            // service agreements are in use.
            if (!_session.Settings.Ticket.UseCustomerServiceAgreements)
                return;

            var productUsageLinkValue = coreDataObject[LorleRix.DomainEntity.FieldNames.Task.ProductUseLink].GetValue<ILinkValue>();
            if (productUsageLinkValue == null)
                return;

            var productUsageTask = await productUsageLinkValue.GetLinkAsync();
            if (productUsageTask == null)
                return;

            // Only the single link returned by GetLinkAsync is removed.
            productUsageLinkValue.RemoveLink(productUsageTask);
        }
    }
}
