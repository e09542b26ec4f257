/*
 * On the Gw backend, this keeps the direct permissions of a user-sensitive ticket task in step
 * with its team and employee assignment fields. OnDataObjectSet stores the object and subscribes
 * to value changes on four fields: team, responsible team, employee and responsible employee. Each
 * change removes the direct permission entry whose owner display name matches the old value and
 * grants Read to the owner matching the new value. Every handler works on the shared
 * _coreDataObject, which OnDataObjectSet assigns before subscribing, so it is set by the time any
 * field event fires.
 */
using System.Linq;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Listener;
using DorvaLin.Core.Framework.Data.Permission.Entry;
using DorvaLin.Core.Framework.Data.Permission.Level;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    [CoreDataObjectListener("TASK", Backend = XrmBackend.Gw, EditingOnly = true)]
    public sealed class TaskTicketPermissionListenerGw : CoreDataObjectListenerBase
    {
        /// <summary>
        /// A non-null field here means its handler is already attached, so later OnDataObjectSet
        /// calls do not subscribe a second time.
        /// </summary>
        private ICoreField _teamField;
        private ICoreField _responsibleTeamField;
        private ICoreField _employeeField;
        private ICoreField _responsibleEmployeeField;
        private ICoreDataObject _coreDataObject;

        public override void OnDataObjectSet(ICoreDataObject coreDataObject)
        {
            if (coreDataObject[FieldNames.Task.Ticket].GetValue<bool?>() != true)
                return;

            // A null type definition counts as not user-sensitive, and no permissions are tracked.
            if (coreDataObject.ObjectTypeDefinition?.IsUserSensitive != true)
                return;

            // This is stored before subscribing because the permission helpers read the object
            // from this field, not from the event sender.
            _coreDataObject = coreDataObject;

            RegisterToFieldChanges(coreDataObject);
        }

        private void RegisterToFieldChanges(ICoreDataObject coreDataObject)
        {
            if (_teamField == null)
            {
                _teamField = coreDataObject[FieldNames.Task.Team];
                _teamField.ValueChanged += TeamFieldOnValueChanged;
            }

            if (_responsibleTeamField == null)
            {
                _responsibleTeamField = coreDataObject[FieldNames.Task.ResponsibleTeam];
                _responsibleTeamField.ValueChanged += ResponsibleTeamFieldOnValueChanged;
            }

            if (_employeeField == null)
            {
                _employeeField = coreDataObject[FieldNames.Task.Employee];
                _employeeField.ValueChanged += EmployeeTeamFieldOnValueChanged;
            }
            if (_responsibleEmployeeField == null)
            {
                _responsibleEmployeeField = coreDataObject[FieldNames.Task.ResponsibleEmployee];
                _responsibleEmployeeField.ValueChanged += ResponsibleEmployeeTeamFieldOnValueChanged;
            }
        }

        private void ResponsibleEmployeeTeamFieldOnValueChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            HandleFieldChange(eventArgs, _responsibleEmployeeField);
        }

        private void EmployeeTeamFieldOnValueChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            HandleFieldChange(eventArgs, _employeeField);
        }

        private void ResponsibleTeamFieldOnValueChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            HandleFieldChange(eventArgs, _responsibleTeamField);
        }

        private void TeamFieldOnValueChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            HandleFieldChange(eventArgs, _teamField);
        }

        private void HandleFieldChange(ValueChangedEventArgs eventArgs, ICoreField field)
        {
            // Batched changes are ignored, so permissions are not updated for them.
            if (eventArgs.Batched)
                return;

            // The old owner is removed before the new one is added, and the new value is read from
            // the field itself. For example, a team change from "Sales" to "Support" drops the
            // Sales entry and then grants Support Read; if the value is cleared, only the removal
            // happens.
            if (eventArgs.HasOldValue)
                RemovePermissionOwner(eventArgs.GetOldValue<string>());
            AddPermissionOwner(field.GetValue<string>());
        }

        private void RemovePermissionOwner(string displayName)
        {
            if (string.IsNullOrEmpty(displayName))
                return;

            // Matching ignores case and removes only the first matching entry. An entry without an
            // owner never matches, because its null display name is compared against a non-empty
            // name.
            var permissionEntry = _coreDataObject.Permissions.Direct.Entries
                .FirstOrDefault(entry => string.Equals(entry.Owner?.DisplayName, displayName, System.StringComparison.OrdinalIgnoreCase));
            if (permissionEntry == null)
                return;

            _coreDataObject.Permissions.Direct.Remove(permissionEntry);
        }

        private void AddPermissionOwner(string displayName)
        {
            if (string.IsNullOrEmpty(displayName))
                return;

            // An unknown display name, or a permission set offering no Read level, adds nothing
            // and raises no error.
            if (!_coreDataObject.Permissions.Direct.AvailablePermissionOwners.TryGetByDisplayName(displayName, out var permissionOwner))
                return;

            if (!_coreDataObject.Permissions.Direct.TryGetLevel(CoreDirectPermissionLevelType.Read, out var level))
                return;

            _coreDataObject.Permissions.Direct.Set(permissionOwner, level);
        }
    }
}
