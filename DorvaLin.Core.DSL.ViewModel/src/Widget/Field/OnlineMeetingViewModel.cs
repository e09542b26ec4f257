/*
 * Shows and toggles whether an appointment is an online meeting by reading and writing the
 * appointment's sync-state field. ApplyContext binds the primary data object and its sync-state
 * field, remembers the starting sync status and recalculates state; in read mode it also
 * subscribes to object changes, which OnUnload removes. Visibility and enablement are registered
 * as condition functions in Initialize and re-evaluated by RecalculateState, so Initialize must
 * run before ApplyContext. In read mode the open command launches the stored meeting URL. In edit
 * mode the toggle writes the Teams marker or restores the original status.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Definition.Field;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.View;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.Framework.Common.Executable;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Field
{
    public class OnlineMeetingViewModel : WidgetViewModel<IOnlineMeetingFieldWidgetDefinition>
    {
        #region menbers

        private readonly ISession _session;
        private readonly ISystemServices _systemServices;
        private ICoreDataObject _coreDataObject;
        private ICoreField _syncStateField;
        private IConditionToken _visibilityConditionToken;
        private IConditionToken _enabledConditionToken;
        /// <summary>
        /// The sync status captured when the context was applied; it decides whether the toggle is
        /// changeable and is the value restored when the toggle is switched off.
        /// </summary>
        private int? _originalSyncStatus;

        #endregion

        #region interface

        public string OpenOnlineMeetingButtonLabel => Strings.OpenOnlineMeetingButtonLabel;

        public string ToggleOnlineMeetingLabel => Strings.OnlineMeetingFieldLabel;

        public ICommand OpenOnlineMeetingCommand => new SimpleCommand(OpenOnlineMeeting);

        public ICommand ToggleOnlineMeetingCommand => new SimpleCommand(ToggleOnlineMeeting);

        public bool IsOnlineMeeting
        {
            // A missing field or a null value reads as false.
            get { return SyncStatus == SyncStateConstants.MicrosoftTeams; }
            set { SetSyncStateField(value); }
        }

        private int? SyncStatus => _syncStateField?.GetValue<int?>();

        private bool IsOnlineMeetingManagementActive
        {
            get
            {
                // Management is active when either the appointment Teams integration setting or
                // the general Teams setting is on; a missing settings section counts as off.
                var useTeamsIntegration = _session.Settings.Appointment?.UseTeamsIntegration ?? false;
                if (useTeamsIntegration)
                {
                    return true;
                }
                else
                {
                    return _session.Settings.General?.MicrosoftTeamsEnabled ?? false;
                }
            }
        }

        #endregion

        #region constructors

        public OnlineMeetingViewModel(ISession session, ISystemServices systemServices)
        {
            _session = session;
            _systemServices = systemServices;
        }

        #endregion

        #region overrides

        public override void Initialize()
        {
            base.Initialize();

            this._visibilityConditionToken = this.VisibilityAggregator.AddConditionFunc(this.IsVisible);
            this._enabledConditionToken = this.EnabledAggregator.AddConditionFunc(this.IsEnabled);
        }

        public override async Task ApplyContext(IContext context)
        {
            if (context.TryGetPrimary(out IContextItemWithDataObject contextItemWithDataObject))
            {
                this._coreDataObject = contextItemWithDataObject.DataObject;
                // If the context has no primary item, these fields keep their previous values,
                // which are null on the first call, so SyncStatus yields null.
                this._syncStateField = _coreDataObject[FieldNames.Appointment.SyncState];

                // Only read mode subscribes to object changes; in edit mode the widget
                // recalculates after its own writes in SetSyncStateField.
                if (this.Mode == FormState.Read)
                {
                    _coreDataObject.Changed += OnDataObjectChanged;
                }
            }

            // Captured before RecalculateState so that visibility and changeability are judged
            // against the starting status.
            this._originalSyncStatus = this.SyncStatus;

            this.RecalculateState();

            await base.ApplyContext(context);
        }

        private void OnDataObjectChanged(object sender, CoreDataObjectEventArgs eventArgs)
        {
            this.RecalculateState();
        }

        #endregion

        #region additional

        private void OpenOnlineMeeting()
        {
            // Re-checks the same conditions that govern the button, so a command invoked while
            // hidden, disabled or outside read mode does nothing.
            if (this.Mode != FormState.Read || !this.Visibility || !IsEnabled())
            {
                return;
            }

            var url = _coreDataObject[FieldNames.Appointment.OnlineMeetingUrl].GetValue<string>();
            if (!string.IsNullOrEmpty(url))
            {
                _systemServices.OpenUrl(url);
            }
        }

        private void SetSyncStateField(bool isOnlineMeeting)
        {
            // Writes happen only in edit mode, on a visible and enabled widget with a bound
            // sync-state field.
            if (this.Mode != FormState.Edit || !this.Visibility || !IsEnabled() || _syncStateField == null)
            {
                return;
            }

            // Switching off does not clear the field but restores the captured status. For
            // example, an original null becomes Teams when toggled on and null again when toggled
            // off.
            _syncStateField.SetValue(isOnlineMeeting ? SyncStateConstants.MicrosoftTeams : _originalSyncStatus);
            RecalculateState();
        }

        private void ToggleOnlineMeeting()
        {
            // Goes through the property setter, so every guard in SetSyncStateField applies.
            IsOnlineMeeting = !IsOnlineMeeting;
        }

        private void RecalculateState()
        {
            this._visibilityConditionToken.Reevaluate();
            this._enabledConditionToken.Reevaluate();
            // Raised so the view re-reads IsOnlineMeeting after the field or the bound object
            // changed.
            this.OnPropertyChanged(nameof(IsOnlineMeeting));
        }

        private bool IsVisible()
        {
            switch (this.Mode)
            {
                case FormState.Read:
                    return IsVisibleInReadMode();
                case FormState.Edit:
                    return IsVisibleInEditMode();
                default:
                    // Any form mode other than read or edit hides the widget.
                    return false;
            }
        }

        private bool IsVisibleInReadMode()
        {
            // Read mode shows the widget only for an active online meeting that already carries a
            // non-empty meeting URL.
            return IsOnlineMeetingManagementActive &&
                IsOnlineMeeting &&
                _coreDataObject != null &&
                !string.IsNullOrEmpty(_coreDataObject[FieldNames.Appointment.OnlineMeetingUrl].GetValue<string>());
        }

        private bool IsVisibleInEditMode()
        {
            // In edit mode the widget is shown when the status may be changed, or when the
            // appointment started as a Teams meeting even if it is locked.
            return IsOnlineMeetingManagementActive &&
                (IsChangeable() || _originalSyncStatus == SyncStateConstants.MicrosoftTeams);
        }

        private bool IsChangeable()
        {
            // Only these two Exchange sync states, or no status at all, may be converted; any
            // other original status locks the toggle.
            switch (_originalSyncStatus)
            {
                case SyncStateConstants.ExchangeSyncDoNotConvert:
                case SyncStateConstants.ExchangeSyncNotSpecified:
                case null:
                    return true;
                default:
                    return false;
            }
        }

        private bool IsEnabled()
        {
            // Read mode is always enabled so the open button works; edit mode depends on the
            // original status.
            return this.Mode == FormState.Read || IsChangeable();
        }

        public override void OnUnload()
        {
            if (_coreDataObject != null)
            {
                _coreDataObject.Changed -= OnDataObjectChanged;
            }

            base.OnUnload();
        }
        #endregion

    }
}
