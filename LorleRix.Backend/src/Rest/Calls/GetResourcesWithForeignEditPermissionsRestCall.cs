/*
 * Builds on the inherited resources call by adding an object-Types query value, which lists the
 * object types that grant foreign edit permission. A null or empty list gives an empty string.
 */
using System.Collections.Generic;
using System.Linq;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    [QueryParameter("object-Types", "{GrantedForeignEditPermissionTypesString}")]
    public class GetResourcesWithForeignEditPermissionsRestCall : GetResourcesRestCall
    {
        public string GrantedForeignEditPermissionTypesString
        {
            get
            {
                // Names are sorted by their string form, so [task, address] and [address, task]
                // both give "address,task". Duplicates are kept.
                if (GrantedForeignEditPermissionTypes != null && GrantedForeignEditPermissionTypes
                        .Any())
                {
                    return
                        string.Join(",",
                            GrantedForeignEditPermissionTypes.OrderBy(objectType => (string) objectType));
                }

                return string.Empty;
            }
        }

        public List<ObjectTypeName> GrantedForeignEditPermissionTypes { get; set; } =
            new List<ObjectTypeName>();
    }
}
