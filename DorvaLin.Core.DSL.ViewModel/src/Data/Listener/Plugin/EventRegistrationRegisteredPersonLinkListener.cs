/*
 * Pre-fills the registering person and bill-to party of an event registration being edited from
 * the registered person. When a creation-time link value exists for the registered person, its
 * Changed event is subscribed. On each added link, an asynchronous step runs through the event's
 * deferral. That step resolves the two target links and points whichever of them is empty at the
 * registered person's target object. Links that are already set are never overwritten.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Linking;
using DorvaLin.Core.Framework.Data.Listener;
using DorvaLin.Core.Framework.Data.ValueType;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    [CoreDataObjectListener("REGISTRATION", EditingOnly = true)]
    public class EventRegistrationRegisteredPersonLinkListener : CoreDataObjectListenerBase
    {
        public override void OnCreate(ICoreDataObject coreDataObject)
        {
            ILinkValue registeredPersonLinkValue =
                coreDataObject[FieldNames.EventRegistration.RegisteredPersonLink].GetValue<ILinkValue>();

            // Without a registered-person link value at creation, no handler is attached and no
            // copying ever happens.
            if (registeredPersonLinkValue == null)
            {
                return;
            }

            registeredPersonLinkValue.Changed += OnRegisteredPersonChanged;
        }

        private void OnRegisteredPersonChanged(ICoreDataObject coreDataObject, CoreLinkChangedEventArgs eventArgs)
        {
            // Only additions trigger copying; removals and other changes leave the target fields
            // alone.
            if (eventArgs.Change != CoreLinkChange.Added)
            {
                return;
            }

            ILinkValue registeringPersonLinkValue =
                coreDataObject[FieldNames.EventRegistration.RegisteringPersonLink].GetValue<ILinkValue>();
            ILinkValue billToPartyLinkValue =
                coreDataObject[FieldNames.EventRegistration.BillToPartyLink].GetValue<ILinkValue>();

            // When neither target field has a link value, there is nothing to fill, so no deferred
            // work is queued.
            if (registeringPersonLinkValue == null && billToPartyLinkValue == null)
            {
                return;
            }

            // The link values are captured now, and the asynchronous resolution and writes run
            // inside the deferral.
            eventArgs.ExecuteDeferral(() =>
                CopyLinkToTargetFieldsIfEmptyAsync(eventArgs.Link, registeringPersonLinkValue, billToPartyLinkValue));
        }

        private async Task CopyLinkToTargetFieldsIfEmptyAsync(ICoreLink sourceLink,
            ILinkValue registeringPersonLinkValue, ILinkValue billToPartyLinkValue)
        {
            // A missing link value is treated like an empty link for the early-exit check, but it
            // is skipped when writing.
            ICoreLink registeringPersonLink =
                registeringPersonLinkValue == null ? null : await registeringPersonLinkValue.GetLinkAsync();
            ICoreLink billToPartyLink =
                billToPartyLinkValue == null ? null : await billToPartyLinkValue.GetLinkAsync();

            // When both targets are already linked, the source object is never loaded.
            if (registeringPersonLink != null && billToPartyLink != null)
            {
                return;
            }

            ICoreDataObject sourceDataObject = await sourceLink.GetTargetCoreDataObjectAsync();
            // If the added link's target cannot be loaded, both fields stay as they were.
            if (sourceDataObject == null)
            {
                return;
            }

            // Each field is filled independently, so one can be set while the other keeps its
            // existing link.
            if (registeringPersonLink == null && registeringPersonLinkValue != null)
            {
                await registeringPersonLinkValue.SetLinkTargetAsync(sourceDataObject);
            }

            if (billToPartyLink == null && billToPartyLinkValue != null)
            {
                await billToPartyLinkValue.SetLinkTargetAsync(sourceDataObject);
            }
        }
    }
}
