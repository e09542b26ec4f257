/*
 * Recalculates a ticket task's response deadlines from the backend when its start date, priority
 * or service-agreement link changes during editing. OnDataObjectSet subscribes to those changes
 * only for tasks whose ticket flag is set, and each handler goes through HandleFieldChanged, which
 * reads start date and priority and defers an async backend call. The results are written back in
 * one batch, and the shared _fieldsChanging flag keeps the listener's own writes from starting
 * another round. If the backend reports no connection, a changed start date or priority is
 * reverted after a dialog, while a changed link is flagged so that OnBeforeSave rejects the save.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Logging;
using LorleRix.Backend;
using LorleRix.Backend.Exceptions;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Linking;
using DorvaLin.Core.Framework.Data.Listener;
using DorvaLin.Core.Framework.Data.Saver;
using DorvaLin.Core.Framework.Data.ValueType;
using DorvaLin.Core.Framework.Layout.Dialog;
using FieldNames = LorleRix.DomainEntity.FieldNames;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    [CoreDataObjectListener("TASK", Backend = default(XrmBackend), EditingOnly = true)]
    public class TaskTicketResponseTimeListenerGw : CoreDataObjectListenerBase
    {
        private readonly IBackend _backend;
        private readonly IDialogManager _dialogManager;

        private static readonly ILogger Logger = LogManager.Get<TaskTicketResponseTimeListenerGw>();

        private ICoreDataObject _coreDataObject;
        private ICoreField _startDateField;
        private ICoreField _priorityField;
        /// <summary>
        /// True only while ApplyFieldChanges runs, so ValueChanged events raised by this listener's
        /// own writes or reverts are ignored instead of looping back into a recalculation.
        /// </summary>
        private bool _fieldsChanging;
        /// <summary>
        /// Set when a link change could not be recalculated offline; nothing in this class clears
        /// it, so every later save of this object is rejected.
        /// </summary>
        private bool _linkChangedOffline;

        public TaskTicketResponseTimeListenerGw(IBackend backend, IDialogManager dialogManager)
        {
            _backend = backend;
            _dialogManager = dialogManager;
        }

        public override void OnDataObjectSet(ICoreDataObject coreDataObject)
        {
            // A null ticket flag counts as false, so non-ticket tasks get no subscriptions and
            // _coreDataObject stays unset.
            if (!coreDataObject[FieldNames.Task.Ticket].GetValue<bool?>().GetValueOrDefault())
            {
                return;
            }
            
            _coreDataObject = coreDataObject;

            _startDateField = coreDataObject[FieldNames.StartDt];
            _startDateField.ValueChanged += OnStartDateChanged;

            _priorityField = coreDataObject[FieldNames.Task.Priority];
            _priorityField.ValueChanged += OnPriorityChanged;

            var serviceAgreementLinkValue = coreDataObject[FieldNames.Task.ServiceAgreementLink].GetValue<ILinkValue>();
            // Without a link value, link changes are not observed at all.
            if (serviceAgreementLinkValue != null)
            {
                serviceAgreementLinkValue.Changed += OnServiceAgreementLinkChanged;
            }
        }

        private void OnStartDateChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            HandleFieldChanged(eventArgs, FieldNames.StartDt, async () =>
            {
                await OnSimpleFieldChangedOfflineAsync<DateTime?>(_startDateField, eventArgs);
            });
        }

        private void OnPriorityChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            HandleFieldChanged(eventArgs, FieldNames.Task.Priority, async () =>
            {
                await OnSimpleFieldChangedOfflineAsync<string>(_priorityField, eventArgs);
            });
        }

        private void OnServiceAgreementLinkChanged(ICoreDataObject coreDataObject, CoreLinkChangedEventArgs eventArgs)
        {
            HandleFieldChanged(eventArgs, FieldNames.Task.ServiceAgreementLink, OnLinkFieldChangedOfflineAsync);
        }

        private void HandleFieldChanged(CoreDataChangedEventArgs eventArgs, FieldName source, Func<Task> offlineFieldChangeAction)
        {
            if (_fieldsChanging)
            {
                return;
            }

            // With no start date or no priority selection, nothing is deferred, so neither the
            // backend call nor the offline handling runs.
            if (!TryGetValuesForRecalculation(out DateTime startDate, out IPossibleValue priority))
            {
                return;
            }

            // Start date and priority are captured now and passed into the deferred work, so the
            // backend gets the values from the moment of the change.
            eventArgs.ExecuteDeferral(async () =>
            {
                await RecalculateResponseTimeFieldsAsync(startDate, priority, source, offlineFieldChangeAction);
            });
        }

        private bool TryGetValuesForRecalculation(out DateTime startDate, out IPossibleValue priority)
        {
            DateTime? startDateValue = _coreDataObject[FieldNames.StartDt].GetValue<DateTime?>();
            // Only the first value of the priority's suggestion is used, and the null-conditionals
            // turn a missing suggestion or value list into null.
            IPossibleValue priorityValue = _priorityField.GetValue<ISuggestedValue>()?.Values?.FirstOrDefault();
            if (startDateValue.HasValue && priorityValue != null)
            {
                startDate = startDateValue.Value;
                priority = priorityValue;
                return true;
            }

            startDate = default(DateTime);
            priority = null;
            return false;
        }

        private async Task RecalculateResponseTimeFieldsAsync(DateTime startDate, IPossibleValue priority, FieldName source, Func<Task> offlineFieldChangeAction)
        {
            // The service agreement GUID is read when the deferred work runs, not when the change
            // happened.
            GUID serviceAgreementGuid = _coreDataObject[FieldNames.Task.ServiceAgreementGuid].GetValue<GUID>();
            try
            {
                IDataObject recalculatedFields = await _backend.CalculateTicketHotlineTimes(startDate, priority.GetDatabaseValue<string>(), serviceAgreementGuid);

                SetRecalculatedFields(recalculatedFields, source);
            }
            catch (NoConnectionException)
            {
                // The offline action is awaited before logging, so a start date or priority is
                // reverted, or the link flag is set, before the error is recorded.
                await offlineFieldChangeAction();

                Logger.Error($"Connection lost during recalculation of response time fields");
            }
            catch (Exception ex)
            {
                // Any other failure is only logged; the user's change stays and no deadlines are
                // updated.
                Logger.Error("Failed to recalculate response time fields for ticket", ex);
            }
        }

        private void SetRecalculatedFields(IDataObject recalculatedFields, FieldName source)
        {
            // The batch runs inside ApplyFieldChanges, so the start date write below does not
            // raise another recalculation.
            ApplyFieldChanges(() =>
            {
                _coreDataObject.BatchChange(() =>
                {
                    void SetFieldValue(FieldName fieldName, object fieldValue)
                    {
                        CoreObjectValueAccessors.SetFieldValue(_coreDataObject[fieldName], fieldValue);
                    }

                    bool ShouldUpdateDateField()
                    {
                        // Deadlines are overwritten only while ResponseDate is empty; once a
                        // response date exists, recalculated RespondUntil and EscalationTime
                        // values are dropped.
                        return !_coreDataObject[FieldNames.Task.ResponseDate].GetValue<DateTime?>().HasValue;
                    }

                    // The backend's start date is applied only to new objects and never when the
                    // start date itself triggered the call, so the user's own entry is not
                    // replaced; EndDt gets the same value.
                    if (source != FieldNames.StartDt && recalculatedFields.TryGetField(FieldNames.StartDt, out object startDate) && startDate != null && _coreDataObject.IsNew)
                    {
                        SetFieldValue(FieldNames.StartDt, startDate);
                        SetFieldValue(FieldNames.EndDt, startDate);
                    }

                    if (recalculatedFields.TryGetField(FieldNames.Task.RespondUntil, out object respondUntil) && respondUntil != null && ShouldUpdateDateField())
                    {
                        SetFieldValue(FieldNames.Task.RespondUntil, respondUntil);
                    }

                    if (recalculatedFields.TryGetField(FieldNames.Task.EscalationTime, out object escalationTime) && escalationTime != null && ShouldUpdateDateField())
                    {
                        SetFieldValue(FieldNames.Task.EscalationTime, escalationTime);
                    }
                });
            });
        }

        private async Task OnSimpleFieldChangedOfflineAsync<TFieldValue>(ICoreField sourceField, ValueChangedEventArgs eventArgs)
        {
            // Without an old value the field reverts to the default, which is null for both
            // DateTime? and string.
            TFieldValue revertedValue = eventArgs.HasOldValue ? eventArgs.GetOldValue<TFieldValue>() : default(TFieldValue);

            // The dialog is awaited first, so the field is reverted only after the user dismisses
            // the message.
            await _dialogManager.ShowDialogAsync(Strings.DialogHintTitle, string.Format(Strings.RecordEditingRevertOfflineUnsupportedFieldChangeMessage, sourceField.Caption));

            ApplyFieldChanges(() => sourceField.SetValue<TFieldValue>(revertedValue));
        }

        private async Task OnLinkFieldChangedOfflineAsync()
        {
            // A link change is not reverted; the flag makes OnBeforeSave block saving instead.
            _linkChangedOffline = true;

            await _dialogManager.ShowDialogAsync(Strings.ErrorTitle, Strings.RecordEditingLinkChangeNotSupportedOfflineErrorMessage);
        }

        private void ApplyFieldChanges(Action fieldChangeAction)
        {
            _fieldsChanging = true;
            try
            {
                fieldChangeAction();
            }
            finally
            {
                // Reset in finally so a throwing action cannot leave all change handling switched
                // off.
                _fieldsChanging = false;
            }
        }

        public override Task OnBeforeSave(ICoreDataObject coreDataObject)
        {
            if (_linkChangedOffline)
            {
                // Throwing here stops the save of a record whose link changed while the backend
                // was unreachable.
                throw new SaveValidationException(Strings.RecordEditingSaveRecordWithUnsupportedOfflineChangeErrorMessage);
            }

            return Task.CompletedTask;
        }
    }
}
