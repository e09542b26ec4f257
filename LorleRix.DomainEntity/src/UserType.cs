/*
 * Kinds of permission object, as returned by IPermissionObject.UserType, fixed at 0 to 5.
 */
namespace LorleRix.DomainEntity
{
    public enum UserType
    {
        User = 0,

        Group = 1,

        Resource = 2,

        Owner = 3,

        Human = 4,

        Robot = 5
    }
}
