using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Permission.Role
{
    /// <summary>
    /// Wraps a backend permission role. Roles compare as their backend roles do: by id, case
    /// insensitively, with all empty roles equal.
    /// </summary>
    internal class CorePermissionRole : ICorePermissionRole
    {
        private readonly PermissionRole _backendRole;

        public CorePermissionRole(PermissionRole backendRole)
        {
            _backendRole = backendRole;
        }

        public string Id => _backendRole.Id;

        public bool IsEmpty => _backendRole.IsEmpty;

        PermissionRole ICorePermissionRole.BackendRole => _backendRole;

        public bool Equals(ICorePermissionRole other)
        {
            return other != null && _backendRole.Equals(other.BackendRole);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ICorePermissionRole);
        }

        public override int GetHashCode()
        {
            return _backendRole.GetHashCode();
        }
    }
}
