/*
 * Clears a ticket's assigned employee when its team changes to one the employee is not a member
 * of, for both the working and the responsible team/employee pairs. Each pair gets its own handler
 * on the team field's ValueChanged event. Membership is checked by resolving both names among the
 * task's available permission owners and looking the team up in the user's groups.
 */
using System.Linq;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Listener;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    [CoreDataObjectListener("TASK", EditingOnly = true)]
    public class TaskTicketTeamAssignmentListener : CoreDataObjectListenerBase
    {
        public override void OnDataObjectSet(ICoreDataObject coreDataObject)
        {
            if (!coreDataObject[LorleRix.DomainEntity.FieldNames.Task.Ticket].GetValue<bool?>().GetValueOrDefault())
            {
                return;
            }

            // The two pairs are independent; each handler watches only its own team field.
            RegisterGroupDependentUserFieldEventHandler(coreDataObject,
                FieldNames.Task.Team, FieldNames.Task.Employee);

            RegisterGroupDependentUserFieldEventHandler(coreDataObject,
                FieldNames.Task.ResponsibleTeam, FieldNames.Task.ResponsibleEmployee);
        }

        private void RegisterGroupDependentUserFieldEventHandler(ICoreDataObject coreDataObject, FieldName groupFieldName, FieldName userFieldName)
        {
            var groupField = coreDataObject[groupFieldName];
            var userField = coreDataObject[userFieldName];

            // The lambda captures both fields and the task, so it runs against them on every later
            // change of the team field.
            groupField.ValueChanged += (sender, eventArgs) =>
            {
                var groupName = groupField.GetValue<string>();
                var userName = userField.GetValue<string>();

                // An empty team clears the employee, and so does an empty employee name or any
                // name that cannot be resolved.
                if (string.IsNullOrEmpty(groupName) || !IsMemberOfGroup(coreDataObject, groupName, userName))
                {
                    userField.SetValue<string>(null);
                }

                // Called whether or not the employee was cleared, so the employee field's input
                // state is refreshed after every team change.
                userField.TriggerInputStateChanged();
            };
        }

        private bool IsMemberOfGroup(ICoreDataObject coreDataObject, string groupName, string userName)
        {
            if (string.IsNullOrEmpty(groupName) || string.IsNullOrEmpty(userName))
                return false;

            // Both names are resolved by display name; if either is not found the result is false
            // and the employee is cleared.
            if (!coreDataObject.Permissions.Direct.AvailablePermissionOwners.TryGetByDisplayName(userName, out var user))
                return false;

            if (!coreDataObject.Permissions.Direct.AvailablePermissionOwners.TryGetByDisplayName(groupName, out var group))
                return false;

            // AllGroups is checked, so membership is judged against every group the user belongs
            // to as reported there.
            return user.AllGroups.Contains(group);
        }
    }
}
