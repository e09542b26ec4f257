/*
 * Extends the resource request with an object-Types query value naming the types for which foreign
 * edit permission is asked.
 */
using System.Collections.Generic;
using System.Linq;
using VelreRa.Attributes;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
  [QueryParameter("object-Types", "{GrantedForeignEditPermissionTypesString}")]
  public class GetResourcesWithForeignEditPermissionsRestCall : GetResourcesRestCall
  {
    /// <summary>
    /// Comma-joins the types, so A and B give "A,B". A null or empty list gives an empty string.
    /// </summary>
    public string GrantedForeignEditPermissionTypesString =>
      GrantedForeignEditPermissionTypes != null && GrantedForeignEditPermissionTypes.Any()
        ? string.Join(",", GrantedForeignEditPermissionTypes)
        : string.Empty;

    public List<ObjectTypeName> GrantedForeignEditPermissionTypes { get; set; } = new List<ObjectTypeName>();
  }
}
