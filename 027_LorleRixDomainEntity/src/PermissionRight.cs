namespace LorleRix.DomainEntity
{
    /// <summary>
    /// Duplicate, at 0x100, is the only value not taken from DataObjectTypePermission.
    /// </summary>
    public enum PermissionRight
    {
        Unspecified = (int)DataObjectTypePermission.NO_ACCESS,
        Read = (int)DataObjectTypePermission.READ,
        Duplicate = 0x100,
        Move = (int)DataObjectTypePermission.READ_CHANGE_TIMES,
        Edit = (int)DataObjectTypePermission.EDIT,
        Delete = (int)DataObjectTypePermission.DELETE,
        FullAccess = (int)DataObjectTypePermission.FULL_ACCESS
    }
}
