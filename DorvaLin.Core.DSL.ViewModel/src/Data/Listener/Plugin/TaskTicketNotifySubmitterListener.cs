/*
 * Before a task flagged as a ticket is saved, this may ask the user whether the submitter should
 * be notified; a yes sets the task's notification field to true. OnBeforeSave first checks the
 * ticket flag, then ShouldShowNotifySubmitterDialog, which reads the session's ticket settings
 * separately for new and edited objects. GetNotifySubmitterMessage picks the dialog text from
 * server connectivity, the offline setting and whether the object is new. The dialog is awaited
 * inside OnBeforeSave, so the field is set before that method completes.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Listener;

using DorvaLin.Core.Framework.Layout.Dialog;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    [CoreDataObjectListener("TASK", EditingOnly = true)]
    public class TaskTicketNotifySubmitterListener : CoreDataObjectListenerBase
    {
        private readonly ISession _session;
        private readonly ISettings _settings;
        private readonly IDialogManager _dialogManager;
        private readonly IDeviceInfoProvider _deviceInfoProvider;

        public TaskTicketNotifySubmitterListener(ISession session, ISettings settings, IDialogManager dialogManager, IDeviceInfoProvider deviceInfoProvider)
        {
            _session = session;
            _settings = settings;
            _dialogManager = dialogManager;
            _deviceInfoProvider = deviceInfoProvider;
        }

        public override async Task OnBeforeSave(ICoreDataObject coreDataObject)
        {
            // A null or false ticket flag both mean "not a ticket"; only an explicit true goes on.
            if (coreDataObject[FieldNames.Task.Ticket].GetValue<bool?>() != true)
                return;

            if (!ShouldShowNotifySubmitterDialog(coreDataObject))
                return;

            var dialog = DialogBuilder.CreateDialog(Strings.TicketNotifySubmitterDialogTitle, GetNotifySubmitterMessage(coreDataObject))
                                      .WithPositiveAction(Strings.DialogYesButtonText)
                                      .WithNegativeAction(Strings.DialogNoButtonText)
                                      .Build();
            // Any result other than Positive, such as a No answer, leaves the notification field
            // unchanged.
            var result = await _dialogManager.ShowDialogAsync(dialog);
            if (result == DialogResult.Positive)
                ToggleSendNotification(coreDataObject);
        }

        private bool ShouldShowNotifySubmitterDialog(ICoreDataObject coreDataObject)
        {
            if (coreDataObject.IsNew)
            {
                // New objects depend on the create setting alone; the dirty-field checks below
                // apply only to edits.
                return _session.Settings.Ticket.ShowNotifySubmitterDialogOnCreate;
            }
            if (_session.Settings.Ticket.ShowNotifySubmitterDialogOnEdit)
            {
                // An edit shows the dialog only when the edit setting is on and Solution or Notes2
                // is dirty. If the wrapped object is not an ISavingDataObject, dirtiness can't be
                // checked and the result is false.
                if (coreDataObject.WrappedDataObject is ISavingDataObject savingDataObject)
                    return savingDataObject.IsFieldDirty(FieldNames.Task.Solution) || 
                           savingDataObject.IsFieldDirty(FieldNames.Notes2);
            }
            return false;
        }

        private string GetNotifySubmitterMessage(ICoreDataObject coreDataObject)
        {
            // Four messages are possible. The offline variants are used only when the server is
            // unreachable and offline mode is enabled; without a connection but with offline
            // disabled, the online create or edit text is still shown.
            if (!_deviceInfoProvider.ConnectionToTheServerAvailable
                && _settings.OfflineEnabled.Value)
            {
                if (!coreDataObject.IsNew)
                    return Strings.TicketNotifySubmitterOnEditOfflineDialogMessage;

                return Strings.TicketNotifySubmitterOnCreateOfflineDialogMessage;
            }
            else
            {
                if (!coreDataObject.IsNew)
                    return Strings.TicketNotifySubmitterOnEditDialogMessage;

                return Strings.TicketNotifySubmitterOnCreateDialogMessage;
            }
        }

        /// <summary>
        /// Sets the notify flag to true, whatever its current value, including null.
        /// </summary>
        private static void ToggleSendNotification(ICoreDataObject coreDataObject)
        {
            var notificationField = coreDataObject[FieldNames.Task.NotificationSendChanges];
            notificationField.SetValue<bool?>(true);
        }
    }
}
