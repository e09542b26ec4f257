namespace LorleRix.DomainEntity
{
    using Newtonsoft.Json;

    /// <summary>
    /// Most values mirror PermissionRight. Private, at -1, FullAccess, at 0xFFFF, and
    /// ForeignEditPermissionDefault, at -2, are values of this enum only.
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

        FullAccess = 0xFFFF,

        /// <summary>
        /// The open backend's levels: All and None are other names for FullAccess and Confidential
        /// (no access for others); Default, at -2, leaves the server's default in place.
        /// </summary>
        ForeignEditPermissionAll = FullAccess,
        ForeignEditPermissionNone = Confidential,
        ForeignEditPermissionDefault = -2
    }
}
