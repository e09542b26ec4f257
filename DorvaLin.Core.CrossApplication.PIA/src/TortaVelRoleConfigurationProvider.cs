using LorleRix.Backend.Services.Permission;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.CrossApplication.PIA
{
    /// <summary>
    /// The role a user named in a user field of an object type gets on that record (e.g. the
    /// person in charge of a to-do), as the backend's permission handler keeps it for the
    /// server (for the Open server: OpenBackendPermissionHandler's user field roles).
    /// An empty string when the field gives no role.
    /// </summary>
    public class TortaVelRoleConfigurationProvider : IRoleConfigurationProvider
    {
        private readonly IBackendPermissionHandler _backendPermissionHandler;

        public TortaVelRoleConfigurationProvider(IBackendPermissionHandler backendPermissionHandler)
        {
            _backendPermissionHandler = backendPermissionHandler;
        }

        public string GetRoleFor(string objectTypeName, FieldName fieldName)
        {
            return _backendPermissionHandler.GetRoleForUserField((ObjectTypeName)objectTypeName, fieldName).Id ?? string.Empty;
        }
    }
}
