/*
 * Sends the base image request's stored width and height limits as Max-width and Max-height query
 * values. All three constructor arguments pass straight to the base.
 */
using VelreRa.Attributes;
using VelreRa.Rest;
using LorleRix.DomainEntity;


namespace LorleRix.Backend.Rest.Common.RestCall
{
  [QueryParameter("Max-width", "{MaxWidth}")]
  [QueryParameter("Max-height", "{MaxHeight}")]
  public class GwGetUserImageRestCall : GetUserImageRestCallBase
  {
    public GwGetUserImageRestCall(GUID gguid, int? maxWidth = default(int?), int? maxHeight = default(int?))
      : base(gguid, maxWidth, maxHeight)
    {
    }
  }
}
