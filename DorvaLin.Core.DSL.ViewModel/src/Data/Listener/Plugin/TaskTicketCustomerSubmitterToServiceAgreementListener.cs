/*
 * Keeps a ticket's service agreement link in step with its customer or submitter link, and the
 * UseCustomerServiceAgreements ticket setting decides which of the two. For editing ticket tasks,
 * OnDataObjectSet subscribes to that link. A removal queues a deferred removal of the service
 * agreement link. When AutomaticallySelectServiceAgreements is on, a change whose CoreLinkChange
 * value is 0 queues a deferred lookup. The lookup asks the backend for agreements matching the new
 * customer or submitter and links one only when exactly one is returned.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Logging;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Linking;
using DorvaLin.Core.Framework.Data.Listener;
using DorvaLin.Core.Framework.Data.ValueType;
using LorleRix.Backend;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    [CoreDataObjectListener("TASK", Backend = (LorleRix.Backend.Server.XrmBackend)0)]
    public class TaskTicketCustomerSubmitterToServiceAgreementListener : CoreDataObjectListenerBase
    {
        private static readonly ILogger Logger = LogManager.Get<TaskTicketCustomerSubmitterToServiceAgreementListener>();

        private readonly ISession _session;

        private readonly IBackend _backend;

        private readonly ICoreDataObjectFactory _coreDataObjectFactory;

        public TaskTicketCustomerSubmitterToServiceAgreementListener(ISession session, IBackend backend, ICoreDataObjectFactory coreDataObjectFactory)
        {
            _session = session;
            _backend = backend;
            _coreDataObjectFactory = coreDataObjectFactory;
        }

        public override void OnDataObjectSet(ICoreDataObject coreDataObject)
        {
            // Non-editing objects, and tasks whose Ticket flag is false or null, get no handlers
            // at all.
            if (!coreDataObject.IsEditingObject || !coreDataObject[FieldNames.Task.Ticket].GetValue<bool?>().GetValueOrDefault())
            {
                return;
            }
            var linkValue = GetSourceAddressLinkValue(coreDataObject);
            if (linkValue != null)
            {
                linkValue.Changed += new CoreLinkChangedEventHandler(OnSourceAddressLinkChanged);
            }
            // The removal handler above is attached regardless of this setting, and only automatic
            // selection depends on it.
            if (!_session.Settings.Ticket.AutomaticallySelectServiceAgreements)
            {
                return;
            }
           var linkValue2 = GetRelevantFieldLinkValue(coreDataObject);

            // Both handlers subscribe to the same link value, since GetRelevantFieldLinkValue and
            // GetSourceAddressLinkValue pick the field by the same setting.
            if (linkValue2 !=null)
            linkValue2.Changed += OnCustomerOrSubmitterLinkChanged;
        }

        private ILinkValue GetRelevantFieldLinkValue(ICoreDataObject coreDataObject)
        {
            if (!_session.Settings.Ticket.UseCustomerServiceAgreements)
            {
                return coreDataObject[FieldNames.Task.SubmitterLink].GetValue<ILinkValue>();
            }
            return coreDataObject[FieldNames.Task.CustomerLink].GetValue<ILinkValue>();
        }

        private void OnCustomerOrSubmitterLinkChanged(ICoreDataObject coreDataObject, CoreLinkChangedEventArgs eventArgs)
        {
            // Only the CoreLinkChange value 0 is handled here, and removals are handled by
            // OnSourceAddressLinkChanged.
            if (eventArgs.Change != 0)
            {
                return;
            }
            // The new target fills either the customer or the submitter slot, as the setting
            // decides, with null in the other slot.
            GUID targetGuid = eventArgs.Link.TargetGuid;
            if (_session.Settings.Ticket.UseCustomerServiceAgreements)
            {
                eventArgs.ExecuteDeferral((Func<Task>)(() => LinkServiceAgreement(coreDataObject, targetGuid, (GUID)null)));
            }
            else
            {
                eventArgs.ExecuteDeferral((Func<Task>)(() => LinkServiceAgreement(coreDataObject, (GUID)null, targetGuid)));
            }
        }

        private async Task LinkServiceAgreement(ICoreDataObject coreDataObject, GUID customerGuid, GUID submitterGuid)
        {
            try
            {
                ILinkValue linkValue = coreDataObject[FieldNames.Task.ServiceAgreementLink].GetValue<ILinkValue>();
                if (linkValue == null)
                {
                    return;
                }

                // Only the Gguid field is requested, and the returned object is then wrapped as a
                // partial data object of the link's target type.
                var dataObjectList = await _backend.GetServiceAgreementsForTicket(customerGuid, submitterGuid, null,
                    new FieldName[] {FieldNames.Gguid}, (TeamFilter) null, null, 1, 2, default(System.Nullable<System.Threading.CancellationToken>));
                // With zero or several matches the current link is left as it is, so an ambiguous
                // result never picks an agreement.
                if (dataObjectList != null && dataObjectList.Objects.Count == 1)
                {
                    IDataObject objDO = dataObjectList.Objects.FirstOrDefault();
                    ICoreDataObject linkedDataObject =
                        _coreDataObjectFactory.CreatePartial(objDO, linkValue.TargetObjectType);
                    await linkValue.SetLinkTargetAsync(linkedDataObject);
                }
            }
            catch (Exception exception)
            {
                // Failures are logged and swallowed, so a failed lookup never propagates out of
                // the deferred link change.
                Logger.Error("Failed to link service agreement to ticket: ", exception);
            }
        }

        private async Task RemoveServiceAgreementLinkAsync(ICoreDataObject coreDataObject)
        {
            ILinkValue linkValue = coreDataObject[FieldNames.Task.ServiceAgreementLink].GetValue<ILinkValue>();
            if (linkValue != null)
            {
               // Nothing happens when the field has no link value or the link is currently empty.
               ICoreLink iCoreLink =await linkValue.GetLinkAsync();
                if (iCoreLink != null)
                {
                    linkValue.RemoveLink(iCoreLink);
                }
            }
        }

        private void OnSourceAddressLinkChanged(ICoreDataObject coreDataObject, CoreLinkChangedEventArgs eventArgs)
        {
            if (eventArgs.Change == CoreLinkChange.Removed)
            {
                eventArgs.ExecuteDeferral(() => RemoveServiceAgreementLinkAsync(coreDataObject));
            }
        }

        private ILinkValue GetSourceAddressLinkValue(ICoreDataObject coreDataObject)
        {
            if (!_session.Settings.Ticket.UseCustomerServiceAgreements)
            {
                return coreDataObject[FieldNames.Task.SubmitterLink].GetValue<ILinkValue>();
            }
            return coreDataObject[FieldNames.Task.CustomerLink].GetValue<ILinkValue>();
        }
    }
}
