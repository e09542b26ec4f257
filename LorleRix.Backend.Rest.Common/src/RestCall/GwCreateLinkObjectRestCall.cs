/*
 * Posts a new link between two records to the dossier endpoint of the left record. The constructor
 * orders the link left to right once. The left side becomes the type/Guid path reference, and the
 * right side's Guid and type, plus the link attribute, go out as query values.
 */
using VelreRa.Attributes;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
  [HttpMethodPost]
  [RestPath("/type/{LeftSideReference}/dossier")]
  [HttpHeader("Content-Type", "application/json; charset=UTF-8")]
  [QueryParameter("gguid2", "{RightSideGuid}")]
  [QueryParameter("object-type2", "{RightSideObjectTypeName}")]
  [QueryParameter("attribute", "{Attribute}")]
  [QueryParameter("role1", "{LeftSideRole}")]
  [QueryParameter("role2", "{RightSideRole}")]
  public class GwCreateLinkObjectRestCall : XrmRestCall
  {
    private readonly OrderedLinkObject _orderedLinkObject;

    private readonly bool _supportsLinkCreationWithRoles;

    public string LeftSideReference => GetReference(_orderedLinkObject.Left);

    public string RightSideGuid => _orderedLinkObject.Right.Guid;

    public string RightSideObjectTypeName => _orderedLinkObject.Right.ObjectTypeName;

    public string Attribute => _orderedLinkObject.Attribute;

    /// <summary>
    /// Roles are sent only when the caller says link creation with roles is supported; otherwise
    /// both role values are null.
    /// </summary>
    public string LeftSideRole => _supportsLinkCreationWithRoles ? _orderedLinkObject.Left.Role : null;

    public string RightSideRole => _supportsLinkCreationWithRoles ? _orderedLinkObject.Right.Role : null;

    public GwCreateLinkObjectRestCall(
      LinkObject link, bool supportsLinkCreationWithRoles)
    {
      _orderedLinkObject = OrderedLinkObject.CreateLeftToRightOrdered(link);
      _supportsLinkCreationWithRoles = supportsLinkCreationWithRoles;
    }

    private string GetReference(LinkObject.Side side)
    {
      // For type T and Guid G the reference reads "T/G".
      return $"{side.ObjectTypeName}/{side.Guid}";
    }
  }
}
