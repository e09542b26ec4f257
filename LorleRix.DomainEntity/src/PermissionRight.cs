namespace LorleRix.DomainEntity
{
    /// <summary>
    /// Duplicate, at 0x100, and the open backend's levels ForAll, DoNotChange and DoNotDelete are
    /// the only values not taken from DataObjectTypePermission; None and Full are other names for
    /// Unspecified and FullAccess.
    /// </summary>
    public enum PermissionRight
    {
        Unspecified = (int)DataObjectTypePermission.NO_ACCESS,
        Read = (int)DataObjectTypePermission.READ,
        Duplicate = 0x100,
        Move = (int)DataObjectTypePermission.READ_CHANGE_TIMES,
        Edit = (int)DataObjectTypePermission.EDIT,
        Delete = (int)DataObjectTypePermission.DELETE,
        FullAccess = (int)DataObjectTypePermission.FULL_ACCESS,
        CanCreate = (int)DataObjectTypePermission.INSERT,
        ForAll = 0x400,
        DoNotChange = 0x1000,
        DoNotDelete = 0x4000,
        None = Unspecified,
        Full = FullAccess
    }
}
