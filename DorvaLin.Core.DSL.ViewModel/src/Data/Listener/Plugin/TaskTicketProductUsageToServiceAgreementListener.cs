/*
 * Fills in a ticket's service agreement from its product usage while the task is being edited.
 * When a ticket task is set and the session's ticket settings enable customer service agreements
 * with the product usage filter active, the listener subscribes to the product usage link. Once a
 * link is added and no service agreement is set yet, a deferred step asks the backend for service
 * agreements linked to that product usage. It links the ticket only when exactly one agreement is
 * found.
 */
namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using VelreRa.Logging;
    using Core.Base.Session;
    using Framework.Data;
    using Framework.Data.Linking;
    using Framework.Data.Listener;
    using Framework.Data.ValueType;
    using LorleRix.Backend;
    using LorleRix.Backend.Server;
    using LorleRix.DomainEntity;
    using LorleRix.DomainEntity.Query;
    using LorleRix.DomainEntity.Tagging;

    [CoreDataObjectListener("TASK", EditingOnly = true)]
    public class TaskTicketProductUsageToServiceAgreementListener : CoreDataObjectListenerBase
    {
        private static readonly ILogger Logger = LogManager.Get<TaskTicketProductUsageToServiceAgreementListener>();
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
        private readonly IBackend _backend;
        private readonly ISession _session;

        public TaskTicketProductUsageToServiceAgreementListener(ISession session, IBackend backend, ICoreDataObjectFactory coreDataObjectFactory)
        {
            this._session = session;
            this._backend = backend;
            this._coreDataObjectFactory = coreDataObjectFactory;
        }

        public override void OnDataObjectSet(ICoreDataObject coreDataObject)
        {
            // A null Ticket value counts as false, so only tasks flagged as tickets get the
            // handler.
            var isTicket = coreDataObject[FieldNames.Task.Ticket].GetValue<bool?>().GetValueOrDefault();
            if (!isTicket)
            {
                return;
            }

            // Both settings are read once, when the object is set; changing them later neither
            // adds nor removes the subscription.
            if (!this._session.Settings.Ticket.UseCustomerServiceAgreements
                || this._session.Settings.Ticket.ProductUsageFilterDisabled)
            {
                return;
            }

           var productUsageLink = coreDataObject[FieldNames.Task.ProductUseLink].GetValue<ILinkValue>();
            if (productUsageLink != null)
            {
                productUsageLink.Changed += this.OnProductUsageLinkChanged;
            }
        }

        private void OnProductUsageLinkChanged(ICoreDataObject coreDataObject, CoreLinkChangedEventArgs eventArgs)
        {
            // Removals and other link changes are ignored; only a newly added product usage
            // triggers the lookup.
            if (eventArgs.Change != CoreLinkChange.Added)
            {
                return;
            }
            
            // An existing service agreement is never overwritten.
            if (HasServiceAgreementLink(coreDataObject))
            {
                return;
            }

            // The lookup is asynchronous, so it runs through the event's deferral instead of
            // inside the synchronous handler.
            eventArgs.ExecuteDeferral(() => this.SetServiceAgreementLinkAsync(coreDataObject));
        }

        bool HasServiceAgreementLink(ICoreDataObject coreDataObject)
        {
            // Any non-null GUID counts as a link, whatever the link field itself holds.
            var saGuid = coreDataObject[FieldNames.Task.ServiceAgreementGuid].GetValue<GUID>();
            return saGuid != null;
        }

        private async Task SetServiceAgreementLinkAsync(ICoreDataObject ticketCoreDataObject)
        {
            var serviceAgreementLink = ticketCoreDataObject[FieldNames.Task.ServiceAgreementLink].GetValue<ILinkValue>();
            if (serviceAgreementLink == null)
            {
                return;
            }

            // The product usage link is read again from the ticket, so the deferred step uses the
            // link as it stands when it runs.
            var productUsageLink = await this.GetLinkedProductUsageLinkAsync(ticketCoreDataObject);
            if (productUsageLink == null)
            {
                return;
            }

            // Failures in the query or while setting the link are logged and swallowed; failures
            // in the two lookups above are outside this try and reach the deferral.
            try
            {
                var serviceAgreement = await this.GetServiceAgreementLinkedToProductUsageAsync(productUsageLink);
                if (serviceAgreement == null)
                {
                    return;
                }

                // Only the GUID field is fetched, so a partial object of the link's target type is
                // built from it.
                var serviceAgreementCoreDataObject = _coreDataObjectFactory.CreatePartial(
                    serviceAgreement,
                    serviceAgreementLink.TargetObjectType);
                await serviceAgreementLink.SetLinkTargetAsync(serviceAgreementCoreDataObject);

            }
            catch (Exception ex)
            {
                Logger.Error("Failed to get service agreements for product usage", ex);
            }
        }

        async Task<ICoreLink> GetLinkedProductUsageLinkAsync(ICoreDataObject ticketCoreDataObject)
        {
            var productUsageLink = ticketCoreDataObject[FieldNames.Task.ProductUseLink].GetValue<ILinkValue>();
            if (productUsageLink == null)
            {
                return null;
            }

            return await productUsageLink.GetLinkAsync();
        }


        async Task<IDataObject> GetServiceAgreementLinkedToProductUsageAsync(ICoreLink productUsageLink)
        {
            if (productUsageLink == null)
            {
                return null;
            }

            // Asks for service agreements linked to the product usage's target object through the
            // L2USAPU link attribute, across all teams accessible for service agreements, fetching
            // only the GUID field.
            var dataObjectList = await this._backend.GetLinkedDataObjects(
                productUsageLink.TargetObjectType.Name,
                productUsageLink.TargetGuid,
                ObjectTypeNames.ServiceAgreement,
                new[]
                {
                    new LinkQueryDescription {Attribute = "L2USAPU"}
                },
                new Query {TeamFilter = TeamFilter.CreateAllAccessible(ObjectTypeNames.ServiceAgreement)},
                null,
                null,
                1,
                2,
                new[] {FieldNames.Gguid});

            // Ambiguity is treated as no match: with no result or more than one, nothing is
            // linked, e.g. a product usage reached by two agreements leaves the ticket's agreement
            // empty.
            if (dataObjectList?.Objects != null && dataObjectList.Objects.Count == 1)
            {
                return dataObjectList.Objects.FirstOrDefault();
            }

            return null;
        }
    }
}
