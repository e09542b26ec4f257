/*
 * Removes the link between a contact and a distribution list once the user has picked a record.
 * ExecuteAsync reads the source object from the execution context and asks the subclass to pick a
 * record. Under a progress indicator, it then deletes the link through the backend in read mode,
 * or removes the picked record from the form's SavingDataObject otherwise, and finally reloads the
 * widget. Subclasses decide whether SourceRecord or PickedRecord plays the distribution list or
 * the contact, so both fields must be set before DistributionList or Contact is read.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.ViewModel.Command.ExecutionContext;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout.Notification;
using LorleRix.Backend;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.DistributionList
{
    public abstract class DeleteConnectionBetweenContactAndDistributionListCommandHandlerBase : CommandHandler
    {
        private readonly IBackend _backend;
        private readonly Framework.Layout.IWindowManager _windowManager;
        /// <summary>
        /// Refreshed by GetSourceRecord on every execution; null when the context has no source
        /// object, which ends the command without any message.
        /// </summary>
        protected ICoreDataObject SourceRecord;
        /// <summary>
        /// Result of PickRecordAsync; null, as when nothing is selected, stops the command before
        /// any removal.
        /// </summary>
        protected ICoreDataObject PickedRecord;

        protected abstract ICoreDataObject DistributionList { get; }
        protected abstract ICoreDataObject Contact { get; }

        protected abstract Task<ICoreDataObject> PickRecordAsync(IFormViewModel sourceForm);

        protected DeleteConnectionBetweenContactAndDistributionListCommandHandlerBase(IBackend backend, Framework.Layout.IWindowManager windowManager)
        {
            _backend = backend;
            _windowManager = windowManager;
        }

        protected override async Task ExecuteAsync(IFormViewModel sourceForm, Framework.Widget.WidgetViewModel sourceWidget)
        {
            GetSourceRecord();

            if (SourceRecord != null) 
            {
                PickedRecord = await PickRecordAsync(sourceForm);
                if (PickedRecord != null)
                {
                    // The reload runs after the removal inside the same progress scope, so the
                    // widget shows the list as it is after the change.
                    await ExecutionContext.ExecuteWithProgressAsync(async () =>
                    {
                        await RemoveContactFromDistributionList();
                        await sourceWidget.ReloadAsync();
                    });
                }
            }
        }

        private void GetSourceRecord()
        {
            ExecutionContext.TryGetSourceObject(out ICoreDataObject sourceRecord);
            SourceRecord = sourceRecord;

        }

        private async Task RemoveContactFromDistributionList()
        {
            // A missing context or form counts as not read mode. In that case the removal is only
            // recorded in the form's SavingDataObject. If the wrapped object is of another type,
            // nothing is removed.
            if (IsInReadMode())
            {
                await RemoveImmediately();
            }
            else
            {
                // Caching bearbeiten
                if (SourceRecord.WrappedDataObject is SavingDataObject savingDataObject)
                {
                    SaveRemoveToCache(savingDataObject);
                }
            }
        }

        private async Task RemoveImmediately()
        {
            try
            {
                // Only BackendException is turned into a warning; any other exception leaves the
                // progress scope uncaught. Contact must be non-null here because its GGUID is read
                // directly.
                await SaveContactRemoval(DistributionList, Contact.GGUID);
                _windowManager.ShowNotification(new NotificationViewModel(Strings.NotificationContactRemovedFromDistributionList, "notification_icon_success", null));
            }
            catch (BackendException)
            {
                _windowManager.ShowNotification(new NotificationViewModel(Strings.NotificationContactCouldNotRemovedFromDistributionList, "notification_icon_warning", null));
            }
            
        }

        private async Task SaveContactRemoval(ICoreDataObject distributionList, GUID pickedGuid )
        {
            // A null list or GUID skips the backend call, yet RemoveImmediately still shows the
            // success notification.
            if (distributionList != null && pickedGuid != null)
            {
                await _backend.DeleteAddressFromDistributionList(distributionList.GGUID, pickedGuid);
            }
        }

        private void SaveRemoveToCache(SavingDataObject savingDataObject)
        {
            // Always removes the picked record, whichever role the subclass gives it.
            savingDataObject.RemoveRecord(PickedRecord.WrappedDataObject);
        }

        private bool IsInReadMode()
        {
            return ExecutionContext?.SourceForm?.Mode == FormState.Read;
        }
    }
}
