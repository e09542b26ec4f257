/*
 * Requests the image of one address record as a StreamWithETag. The Guid fills the path, while
 * MaxWidth and MaxHeight are only stored here and stay null when omitted.
 */
using VelreRa.Attributes;
using VelreRa.Rest;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
  [RestPath("type/address/{Gguid}/image")]
  public class GetUserImageRestCallBase : XrmRestCall<StreamWithETag>, IETagRestCall
  {
    private GUID Gguid { get; }

    public int? MaxWidth { get; }

    public int? MaxHeight { get; }

    public GetUserImageRestCallBase(
      GUID gguid, int? maxWidth = default(int?),
      int? maxHeight = default(int?))
    {
      Gguid = gguid;
      MaxWidth = maxWidth;
      MaxHeight = maxHeight;
    }

    public string IfNoneMatchEtag { get; set; }
  }
}
