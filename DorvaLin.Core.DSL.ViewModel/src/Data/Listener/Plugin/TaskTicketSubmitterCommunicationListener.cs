/*
 * Fills a ticket task's communication field with an email from the object its submitter link
 * points to. For editing ticket tasks that have a submitter link value, a handler is attached to
 * that link's Changed event. When a link is added, the target object is loaded asynchronously and
 * an email is read from it, either from a field named in the session's ticket settings or from the
 * address's standard email slot. The update is started with Forget, so the handler returns before
 * the field is written.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Linking;
using DorvaLin.Core.Framework.Data.Listener;
using DorvaLin.Core.Framework.Data.ValueType;
using LorleRix.DomainEntity;
using static VelreRa.Extensions.TaskExtensions;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    [CoreDataObjectListener("TASK")]
    public class TaskTicketSubmitterCommunicationListener : CoreDataObjectListenerBase
    {
        private readonly ISession _session;

        public TaskTicketSubmitterCommunicationListener(ISession session)
        {
            _session = session;
        }

        public override void OnDataObjectSet(DorvaLin.Core.Framework.Data.ICoreDataObject coreDataObject)
        {
            if (!coreDataObject.IsEditingObject)
                return;

            if (!coreDataObject[LorleRix.DomainEntity.FieldNames.Task.Ticket].GetValue<bool?>().GetValueOrDefault())
                return;

            // The type pattern also rejects a null value, so tasks without a submitter link get no
            // handler.
            if (!(coreDataObject[LorleRix.DomainEntity.FieldNames.Task.SubmitterLink].GetValue<ILinkValue>() is ILinkValue submitterLinkValue))
                return;

            submitterLinkValue.Changed += OnSubmitterLinkChanged;
        }

        private void OnSubmitterLinkChanged(DorvaLin.Core.Framework.Data.ICoreDataObject coreDataObject, DorvaLin.Core.Framework.Data.Linking.CoreLinkChangedEventArgs eventArgs)
        {
            // Only additions are handled; removing the submitter leaves the communication field as
            // it is.
            if (eventArgs.Change == DorvaLin.Core.Framework.Data.Linking.CoreLinkChange.Added)
            {
                // Uses the link carried by the event rather than rereading the field, and the task
                // is not awaited, so the write happens after the target loads.
                UpdateSubmitterCommunicationAsync(coreDataObject, eventArgs.Link).Forget();
            }
        }

        private async Task UpdateSubmitterCommunicationAsync(DorvaLin.Core.Framework.Data.ICoreDataObject coreDataObject, ICoreLink link)
        {
            var targetDataObject = await link.GetTargetCoreDataObjectAsync();
            // If the target cannot be loaded, the communication field keeps its previous value.
            if (targetDataObject != null)
            {
                coreDataObject[LorleRix.DomainEntity.FieldNames.Task.Communication]
                    .SetValue(GetSubmitterCommunicationEmail(targetDataObject));
            }
        }

        private string GetSubmitterCommunicationEmail(DorvaLin.Core.Framework.Data.ICoreDataObject coreDataObject)
        {
            // A configured field name takes precedence over the standard email lookup.
            if (!string.IsNullOrEmpty(_session.Settings.Ticket.CommunicationEmailField))
            {
                return coreDataObject[(FieldName)_session.Settings.Ticket.CommunicationEmailField].GetValue<string>();
            }

            // The standard email index picks one of several email slots; for example, an index of
            // 2 reads Email.Index(2). A null index returns null, which is then written and clears
            // the communication field.
            var index = coreDataObject[LorleRix.DomainEntity.FieldNames.Address.StandardEmailIndex].GetValue<int?>();
            if (!index.HasValue)
            {
                return null;
            }

            return coreDataObject[LorleRix.DomainEntity.FieldNames.Address.Email.Index(index.Value)].GetValue<string>();
        }
    }
}
