namespace LorleRix.DomainEntity
{
    using Newtonsoft.Json;

    /// <summary>
    /// Most values mirror PermissionRight. Private, at -1, and FullAccess, at 0xFFFF, are values of
    /// this enum only.
    /// </summary>
    public enum ForeignEditPermission
    {
        Private = -1,

        Confidential = (int)PermissionRight.Unspecified,

        Read = (int)PermissionRight.Read,

        Duplicate = (int)PermissionRight.Duplicate,

        Move = (int)PermissionRight.Move,

        Edit = (int)PermissionRight.Edit,

        Delete = (int)PermissionRight.Delete,

        FullAccess = 0xFFFF
    }
}
