/*
 * Describes a DELETE of the image attached to one address, identified by its GUID in the path.
 */
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
	[RestPath("type/ADDRESS/{Guid}/image")]
	[HttpMethodDelete]
	public class DeleteAddressImageRestCall : XrmRestCall
	{
		public GUID Guid { get; }

		public DeleteAddressImageRestCall(GUID guid)
		{
			Guid = guid;
		}
	}
}
