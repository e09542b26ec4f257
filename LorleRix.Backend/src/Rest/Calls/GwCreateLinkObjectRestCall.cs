/*
 * Describes a POST that creates a dossier link between two records. The left side goes into the
 * path as type/guid, while the right side's gguid and type, the link attribute and optionally both
 * roles go into query values. The constructor turns the link once into a LinkTableObject, and
 * every value is read from it.
 */
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
	[HttpMethodPost]
	[RestPath("type/{LeftSideReference}/dossier")]
	[HttpHeader("Content-Type", "application/json; charset=UTF-8")]
	[QueryParameter("gguid2", "{RightSideGuid}")]
	[QueryParameter("object-type2", "{RightSideObjectTypeName}")]
	[QueryParameter("attribute", "{Attribute}")]
	[QueryParameter("role1", "{LeftSideRole}")]
	[QueryParameter("role2", "{RightSideRole}")]
	public class GwCreateLinkObjectRestCall : XrmRestCall
	{
		private readonly LinkTableObject _linkTableObject;
		private readonly bool _supportsLinkCreationWithRoles;

		public string LeftSideReference => GetReference(_linkTableObject.Left);
		public string RightSideGuid => _linkTableObject.Right.Guid;
		public string RightSideObjectTypeName => _linkTableObject.Right.ObjectTypeName;
		public string Attribute => _linkTableObject.Attribute;

		/// <summary>
		/// Without role support, both role properties return null whatever roles the link holds.
		/// </summary>
		public string LeftSideRole
		{
			get
			{
				if (!_supportsLinkCreationWithRoles)
				{
					return null;
				}
				return _linkTableObject.Left.Role;
			}
		}

		public string RightSideRole
		{
			get
			{
				if (!_supportsLinkCreationWithRoles)
				{
					return null;
				}
				return _linkTableObject.Right.Role;
			}
		}

		public GwCreateLinkObjectRestCall(LinkObject link, bool supportsLinkCreationWithRoles)
		{
			_linkTableObject = LinkTableObject.CreateLeftToRightOrdered(link);
			_supportsLinkCreationWithRoles = supportsLinkCreationWithRoles;
		}

		/// <summary>
		/// Example: a side with type address and guid g1 gives "address/g1", making the path
		/// type/address/g1/dossier.
		/// </summary>
		private string GetReference(LinkObject.Side side)
		{
			return $"{side.ObjectTypeName}/{side.Guid}";
		}
	}
}
