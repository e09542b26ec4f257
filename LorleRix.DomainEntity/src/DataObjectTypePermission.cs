/*
 * Permission levels as single-bit values, from 0 for no access up to 0x8000; PermissionRight and
 * FieldRight reuse them.
 */
namespace LorleRix.DomainEntity
{
    public enum DataObjectTypePermission
    {
        NO_ACCESS = 0x0,

        READ = 0x40,

        INSERT = 0x80,

        READ_CHANGE_TIMES = 0x200,

        EDIT = 0x800,

        DELETE = 0x2000,

        FULL_ACCESS = 0x8000
    }
}
