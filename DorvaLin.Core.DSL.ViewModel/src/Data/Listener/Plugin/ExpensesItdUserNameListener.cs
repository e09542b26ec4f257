/*
 * Links an expense's free-text user name to a user id. Subscribing in OnCreate makes every edit of
 * the name clear the id. OnBeforeSave then fills an empty id by looking the name up among all
 * permission-owner users, so the id is resolved at save time from the name as it stands then.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Listener;
using DorvaLin.Core.Framework.Data.Permission.Owner;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Data.Listener.Plugin
{
    [CoreDataObjectListener("ITDSPESEN", EditingOnly = true)]
    public class ExpensesItdUserNameListener : CoreDataObjectListenerBase
    {
        private readonly IPermissionOwnerRepository _permissionOwnerRepository;
        private ICoreField _itdUserNameField;
        private ICoreField _itdUserIdField;


        public ExpensesItdUserNameListener(IPermissionOwnerRepository permissionOwnerRepository)
        {
            _permissionOwnerRepository = permissionOwnerRepository;
        }

        public override void OnCreate(ICoreDataObject coreDataObject)
        {
            _itdUserNameField = coreDataObject[FieldNames.Expenses.ItdUserName];
            _itdUserIdField = coreDataObject[FieldNames.Expenses.ItdUserId];

            _itdUserNameField.ValueChanged += ItdUserNameFieldOnValueChanged;
        }

        /// <summary>
        /// Clearing the id marks it stale, which makes the null check in OnBeforeSave let the
        /// lookup run again for the new name.
        /// </summary>
        private void ItdUserNameFieldOnValueChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            _itdUserIdField.SetValue<GUID>(null);
        }

        public override async Task OnBeforeSave(ICoreDataObject coreDataObject)
        {
            // The fields are only assigned in OnCreate, so if that did not run, saving leaves both
            // fields untouched.
            if (_itdUserIdField == null || _itdUserNameField == null)
            {
                return;
            }
            var username = _itdUserNameField.GetValue<string>();
            if (string.IsNullOrEmpty(username))
            {
                return;
            }
            var itdUser = _itdUserIdField.GetValue<GUID>();
            if (itdUser != null)
            {
                return;
            }

            var users = await _permissionOwnerRepository.GetAllUsers();
            // The first display name equal to the typed name ignoring case wins, e.g. "ADMIN"
            // matches "Admin"; with no match the id stays null.
            var user = users.FirstOrDefault(permissionOwner => string.Equals(permissionOwner.DisplayName, username, StringComparison.OrdinalIgnoreCase));
            if (user != null)
            {
                _itdUserIdField.SetValue(user.GGUID);
            }
        }
    }
}
