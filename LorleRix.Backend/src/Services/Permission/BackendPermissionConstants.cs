/*
 * Holds pairs of numeric ids and GUIDs for the public user, the all-users group and the
 * all-resources group.
 */
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Services.Permission
{
    public static class BackendPermissionConstants
    {
        /// <summary>
        /// The ids 0, -8 and -9 sit beside the matching GUIDs below.
        /// </summary>
        public const int AllPublicUserId = 0;
        public const int AllUsersGroupId = -8;
        public const int AllResourcesGroupId = -9;

        public static readonly GUID AllPublicUserGuid = "00000000000000000000000000000000";
        public static readonly GUID AllUsersGroupGuid = "D34A707DF4063A06B5D431E3C15908FA";
        public static readonly GUID AllResourcesGroupGuid = "7E4048617CB33F0388C62EFDF7D4CF7F";
    }
}
