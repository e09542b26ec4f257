/*
 * Describes a DELETE of one data object, given its type and GGUID as strings for the path, with no
 * checks on either.
 */
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls {
	[RestPath("type/{ObjectType}/{Gguid}")]
	[HttpMethodDelete]
	public class DeleteDataObjectRestCall : XrmRestCall<DataObject> {
		private string ObjectType { get; }

		private string Gguid { get; }

		public DeleteDataObjectRestCall(string objectType, string gguid)
		{
			ObjectType = objectType;
			Gguid = gguid;
		}
	}
}
