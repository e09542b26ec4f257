/*
 * Sets the source and target ends of a link request. A bidirectional target swaps the two ends,
 * and any other direction keeps the given record as the source.
 */
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
  public class GwCreateLinkRestCall : CreateLinkRestCallBase
  {
    public GwCreateLinkRestCall(ObjectTypeName sourceObjectTypeName, GUID sourceGguid, LinkTarget linkTarget) : base(
      linkTarget)
    {
      // For example, record A linking bidirectionally to B is sent as source B, target A.
      if (linkTarget.Direction == LinkDirection.Bidirectional)
      {
        SourceObjectTypeName = LinkTarget.ObjectTypeName;
        SourceGguid = LinkTarget.Guid;
        TargetObjectTypeName = sourceObjectTypeName;
        TargetGguid = sourceGguid;
      }
      else
      {
        SourceObjectTypeName = sourceObjectTypeName;
        SourceGguid = sourceGguid;
        TargetObjectTypeName = LinkTarget.ObjectTypeName;
        TargetGguid = LinkTarget.Guid;
      }
    }
  }
}
