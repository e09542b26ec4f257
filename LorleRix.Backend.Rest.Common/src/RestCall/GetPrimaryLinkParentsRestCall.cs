/*
 * Requests the primary link parents of one record. The constructor's type name and Guid fill the
 * two path placeholders, and the reply is read as a PrimaryLinkParentList.
 */
using VelreRa.Attributes;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
  [RestPath("type/{ObjectTypeName}/{Guid}/primarylinkparents")]
  public class GetPrimaryLinkParentsRestCall : XrmRestCall<PrimaryLinkParentList>
  {
    private ObjectTypeName ObjectTypeName { get; }

    private GUID Guid { get; }

    public GetPrimaryLinkParentsRestCall(ObjectTypeName objectTypeName, GUID guid)
    {
      ObjectTypeName = objectTypeName;
      Guid = guid;
    }
  }
}
