/*
 * Requests sync information for one object type, whose name is converted to a string for the path.
 */
using VelreRa.Attributes;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
  [RestPath("type/{ObjectTypeName}/syncinfo")]
  public class GwGetSyncInfoRestCall : XrmRestCall<SyncInfo>
  {
    public string ObjectTypeName { get; }

    public GwGetSyncInfoRestCall(ObjectTypeName objectTypeName)
    {
      ObjectTypeName = objectTypeName;
    }
  }
}
