/*
 * Extends LinkObject with a read-only LinkTableDirection kept beside the effective LinkDirection;
 * every other constructor argument passes straight through to the base constructor.
 */
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Storage.Common
{
  public class LinkResultObject : LinkObject
  {
    public LinkTableDirection TableDirection { get; }

    public LinkResultObject(ObjectTypeName sourceObjectTypeName, GUID sourceGuid, string sourceRole,
      ObjectTypeName targetObjectTypeName, GUID targetGuid, string targetRole,
      LinkDirection effectiveDirection,
      LinkTableDirection tableDirection,
      string attribute) : base(sourceObjectTypeName, sourceGuid, sourceRole, targetObjectTypeName, targetGuid,
      targetRole, effectiveDirection, attribute)
    {
      TableDirection = tableDirection;
    }
  }
}
