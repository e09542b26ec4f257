/*
 * Backs the form field for the record's foreign-access permission level. Two action buttons sit
 * next to the line: one raises the level to the highest available, the other sets it to Private.
 * Exactly one of the two is shown, depending on whether the current level is Private. While
 * attached, the view model listens to the record's ForeignAccess.Changed event. Each change
 * refreshes the button visibility and, in edit mode, makes sure someone still holds a direct edit
 * right, granting one to the current session user if needed. The subscription is removed when the
 * field detaches.
 */
using System.Linq;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Field;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.ActionButton;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.Suggestion;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Formatting;
using DorvaLin.Core.Framework.Data.Handler.Permission.ForeignAccess;
using DorvaLin.Core.Framework.Data.Permission.Level;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Scripting.Evaluators;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Permissions.ForeignEdit
{
    public class ForeignEditPermissionFieldViewModel : SuggestedFieldViewModel
    {
        private readonly ISession _session;

        private FieldActionButtonViewModel _fullAccessActionButtonViewModel;
        private FieldActionButtonViewModel _privateAccessActionButtonViewModel;

        public ForeignEditPermissionFieldViewModel(IPopupViewModelFactory popupViewModelFactory, IWindowManager windowManager, IValueFormatterService valueFormatterService, IDeviceInfoProvider deviceInfoProvider, IMainThreadDispatcher mainThreadDispatcher, IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IImageProviders imageProviders, IScriptEvaluatorFactory scriptEvaluatorFactory, ISession session) : base(popupViewModelFactory, windowManager, valueFormatterService, deviceInfoProvider, mainThreadDispatcher, objectTypeDefinitionRepository, imageProviders, scriptEvaluatorFactory)
        {
            _session = session;
        }


        public override void Initialize()
        {
            // The definition is set before base.Initialize so the base setup works against the
            // foreign edit permission field.
            BaseDefinition = new FieldWidgetDefinition()
            {
                Ref = new FieldProperty(FieldNames.ForeignEditPermission),
            };

            base.Initialize();
        }


        public override bool Readonly
        {
            get => base.Readonly;
            set
            {
                // After the base stores the value, the field announces that its input state
                // changed.
                base.Readonly = value;
                OnFieldInputStateChanged();
            }
        }

        protected override void SetupActionButtons()
        {
            base.SetupActionButtons();

            // The null checks make repeated SetupActionButtons calls add each button only once.
            if (_fullAccessActionButtonViewModel == null)
            {
                // The closed lock raises the level to the maximum, and the open lock below sets it
                // to Private.
                _fullAccessActionButtonViewModel = new FieldActionButtonViewModel("widget_permissions_lock_closed", SetForeignAccessPermissionToMax, ActionButtonType.NextToTheLine);
                AddActionButton(_fullAccessActionButtonViewModel);
            }

            if (_privateAccessActionButtonViewModel == null)
            {
                _privateAccessActionButtonViewModel = new FieldActionButtonViewModel("widget_permissions_lock_open", () => SetForeignAccessPermission(CoreForeignAccessPermissionLevelType.Private), ActionButtonType.NextToTheLine);
                AddActionButton(_privateAccessActionButtonViewModel);
            }
        }

        protected override void OnFieldAttached()
        {
            base.OnFieldAttached();

            // Without a record there is nothing to listen to. UpdateButtonVisibilities still runs
            // and returns early in that case.
            if (DataObject != null)
            {
                DataObject.Permissions.ForeignAccess.Changed += OnForeignAccessChanged;
            }

            UpdateButtonVisibilities();
        }

        protected override void OnFieldDetaching()
        {
            if (DataObject != null)
            {
                // Mirrors the subscription in OnFieldAttached; without this, the handler would
                // keep reacting to the record's changes after detaching.
                DataObject.Permissions.ForeignAccess.Changed -= OnForeignAccessChanged;
            }

            base.OnFieldDetaching();
        }

        private void OnForeignAccessChanged(ICoreDataObject coreDataObject, CoreForeignAccessPermissionsChangedEventArgs eventArgs)
        {
            // Visibility is refreshed first, then edit rights are checked, which may in turn
            // change the direct permissions.
            UpdateButtonVisibilities();
            EnsureHasUsersWithEditRight();
        }

        protected override string GetFieldCaption()
        {
            return Strings.ForeignEditPermissionFieldCaption;
        }

        private void UpdateButtonVisibilities()
        {
            if (DataObject == null)
            {
                return;
            }

            // Private shows only the full-access button, and any other level shows only the
            // private button. Buttons not created yet are skipped.
            if (DataObject.Permissions.ForeignAccess.Level.Type == CoreForeignAccessPermissionLevelType.Private)
            {
                if (_fullAccessActionButtonViewModel != null)
                {
                    _fullAccessActionButtonViewModel.Visibility = true;
                }
                if (_privateAccessActionButtonViewModel != null)
                {
                    _privateAccessActionButtonViewModel.Visibility = false;
                }
            }
            else
            {
                if (_fullAccessActionButtonViewModel != null)
                {
                    _fullAccessActionButtonViewModel.Visibility = false;
                }
                if (_privateAccessActionButtonViewModel != null)
                {
                    _privateAccessActionButtonViewModel.Visibility = true;
                }
            }
        }

        /// <summary>
        /// Picks the highest available level type; it is applied only when above Read, so a
        /// record whose levels top out at Read stays unchanged.
        /// </summary>
        private void SetForeignAccessPermissionToMax()
        {
            // With available types Read and Edit, descending order puts Edit first, and it is
            // applied because it is above Read. An empty list gives null and leaves the level as
            // is.
            var maxLevel = DataObject.Permissions.ForeignAccess.AvailableLevels.OrderByDescending(level => level.Type).FirstOrDefault();
            if (maxLevel == null || maxLevel.Type <= CoreForeignAccessPermissionLevelType.Read)
            {
                return;
            }

            DataObject.Permissions.ForeignAccess.Level = maxLevel;
        }

        private void SetForeignAccessPermission(CoreForeignAccessPermissionLevelType type)
        {
            // Only a level offered in AvailableLevels can be applied. If no type matches, the
            // level stays unchanged.
            var level = DataObject.Permissions.ForeignAccess.AvailableLevels.FirstOrDefault(availableLevel => availableLevel.Type == type);
            if (level == null)
            {
                return;
            }

            DataObject.Permissions.ForeignAccess.Level = level;
        }

        /// <summary>
        /// In edit mode with a foreign level below Edit, someone must hold a direct
        /// Edit-or-higher right; otherwise the current user gets the highest such level.
        /// </summary>
        private void EnsureHasUsersWithEditRight()
        {
            if (Mode != FormState.Edit)
            {
                return;
            }
            // Edit or higher for others already grants editing, so no direct entry is
            // needed.
            if (DataObject.Permissions.ForeignAccess.Level.Type >= CoreForeignAccessPermissionLevelType.Edit)
            {
                return;
            }

            // Resources and pending invitations do not count as users who can edit.
            var hasUsersWithEditRight = DataObject.Permissions.Direct.Entries.Any(entry =>
                entry.Owner.Type != CorePermissionOwnerType.Resource && entry.Level.Type >= CoreDirectPermissionLevelType.Edit && !entry.Invited);
            if (hasUsersWithEditRight)
            {
                return;
            }

            // The current user is looked up among the available owners by the session owner's
            // Guid. If they are absent, nothing is granted and the record may stay without a
            // direct editor.
            if (DataObject.Permissions.Direct.AvailablePermissionOwners.TryGetByGuid(_session.Owner.Guid, out var currentUser))
            {
                // Chooses the highest direct level at or above Edit. When none is available, no
                // entry is set.
                var levelType = DataObject.Permissions.Direct.AvailableLevels.Where(level => level.Type >= CoreDirectPermissionLevelType.Edit).OrderByDescending(level => level.Type).FirstOrDefault();
                if (levelType != null)
                {
                    DataObject.Permissions.Direct.Set(currentUser, levelType);
                }
            }
        }
    }
}
