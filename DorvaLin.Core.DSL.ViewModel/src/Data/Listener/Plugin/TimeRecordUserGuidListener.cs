/*
 * Fills the time record's user guid from its user name. Any change of the user name clears the
 * guid. OnBeforeSave looks the name up among all permission owners when the guid is empty and the
 * name is not. Both fields are cached in OnCreate, which has to run first.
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
    [CoreDataObjectListenerAttribute("ITDTIME",
        EditingOnly = true)]
    public class TimeRecordUserGuidListener : CoreDataObjectListenerBase
    {
        private readonly IPermissionOwnerRepository _permissionOwnerRepository;

        private ICoreField _usernameField;
        private ICoreField _userGuidField;

        public TimeRecordUserGuidListener(IPermissionOwnerRepository permissionOwnerRepository)
        {
            _permissionOwnerRepository = permissionOwnerRepository;
        }

        public override void OnCreate(ICoreDataObject coreDataObject)
        {
            _usernameField = coreDataObject[FieldNames.TimeRecord.UserName];
            _userGuidField = coreDataObject[FieldNames.TimeRecord.UserGuid];

            _usernameField.ValueChanged += UsernameFieldOnValueChanged;
        }

        private void UsernameFieldOnValueChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            // Clearing here keeps an old guid from staying with a new name; the lookup before
            // saving sets the guid again.
            _userGuidField.SetValue<GUID>(null);
        }

        public override async Task OnBeforeSave(ICoreDataObject coreDataObject)
        {
            if (_userGuidField != null &&
                _usernameField != null)
            {
                var username = _usernameField.GetValue<string>();
                if (!string.IsNullOrEmpty(username))
                {
                    var userGuid = _userGuidField.GetValue<GUID>();
                    if (userGuid == null)
                    {
                        var users = await _permissionOwnerRepository.GetAllUsers();
                        // The match is on DisplayName ignoring case, so "ABC" matches "abc". The
                        // first match wins, and with no match the guid stays empty.
                        var userWithUsername = users.FirstOrDefault(permissionOwner =>
                            string.Equals(permissionOwner.DisplayName, username, StringComparison.OrdinalIgnoreCase));

                        if (userWithUsername != null)
                        {
                            _userGuidField.SetValue(userWithUsername.GGUID);
                        }
                    }
                }
            }
        }
    }
}
