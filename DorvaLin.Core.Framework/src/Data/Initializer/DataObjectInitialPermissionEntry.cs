using DorvaLin.Core.Framework.Data.Permission.Level;
using LorleRix.DomainEntity;

// ReSharper disable once CheckNamespace
namespace DorvaLin.Core.Framework.Data.Initializer
{
    /// <summary>
    /// Internal implementation of an initial permission entry of an data object which is being initialized.
    /// </summary>
    internal class DataObjectInitialPermissionEntry : IDataObjectInitialPermissionEntry
    {
        /// <inheritdoc />
        public GUID PermissionOwnerGuid { get; }

        /// <inheritdoc />
        public string RoleId { get; }

        /// <inheritdoc />
        public CoreDirectPermissionLevelType LevelType { get; }

        /// <summary>
        /// Constructor to be instatiated with all passed initial properties.
        /// </summary>
        /// <param name="permissionOwnerGuid"></param>
        /// <param name="roleId"></param>
        /// <param name="levelType"></param>
        public DataObjectInitialPermissionEntry(GUID permissionOwnerGuid, string roleId, CoreDirectPermissionLevelType levelType)
        {
            // The values are stored exactly as passed; the role ID may be null. The entry cannot
            // be changed after it is built.
            PermissionOwnerGuid = permissionOwnerGuid;
            RoleId = roleId;
            LevelType = levelType;
        }
    }
}
