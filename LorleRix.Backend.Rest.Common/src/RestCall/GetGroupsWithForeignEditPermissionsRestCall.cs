/*
 * Extends the group fetch with an object-Types parameter naming the object types listed in
 * GrantedForeignEditPermissionTypes.
 */
using System.Collections.Generic;
using System.Linq;
using VelreRa.Attributes;
using VelreRa.Rest;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    [QueryParameter(name: "object-Types", value: "{GrantedForeignEditPermissionTypesString}")]
    public class GetGroupsWithForeignEditPermissionsRestCall : GetGroupsRestCall
    {
        public string GrantedForeignEditPermissionTypesString
        {
            get
            {
                // A null or empty list yields an empty string; otherwise types A and B give A,B.
                if (GrantedForeignEditPermissionTypes != null && GrantedForeignEditPermissionTypes.Any())
                {
                    return string.Join(",", GrantedForeignEditPermissionTypes);
                }
                return string.Empty;
            }
        }

        public List<ObjectTypeName> GrantedForeignEditPermissionTypes { get; set; } =  new List<ObjectTypeName>();
    }
}
