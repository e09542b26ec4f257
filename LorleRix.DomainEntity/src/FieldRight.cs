/*
 * Field access levels: Full reuses the FULL_ACCESS bit, and the negative values mark no right and
 * read only.
 */
namespace LorleRix.DomainEntity
{
    using System;

    [Flags]
    public enum FieldRight
    {
        NoRight = -2, 
        Read = -1,
        Full = (int)DataObjectTypePermission.FULL_ACCESS
    }
}
