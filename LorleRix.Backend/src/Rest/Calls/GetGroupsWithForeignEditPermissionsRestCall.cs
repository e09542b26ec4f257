/*
 * Extends the group request with an object-Types query parameter that lists the types for which
 * foreign edit permission is granted.
 */
using System.Collections.Generic;
using System.Linq;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    [QueryParameter("object-Types", "{GrantedForeignEditPermissionTypesString}")]
    public class GetGroupsWithForeignEditPermissionsRestCall : GetGroupsRestCall
    {
        public List<ObjectTypeName> GrantedForeignEditPermissionTypes { get; set; } = new List<ObjectTypeName>();
        /// <summary>
        /// Sorting by string form means the same set of types always yields the same parameter,
        /// whatever order the list was filled in. A null or empty list gives an empty string.
        /// </summary>
        public string GrantedForeignEditPermissionTypesString => GrantedForeignEditPermissionTypes != null && GrantedForeignEditPermissionTypes.Any()
            ? string.Join(",", GrantedForeignEditPermissionTypes.OrderBy(objectType => (string) objectType))
            : string.Empty;
    }
}
