/*
 * Describes a GET of one view, addressed by object type and view gguid in the path. The object
 * type name is stored as its string form.
 */
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
	[RestPath("type/{ObjectType}/view/{Gguid}")]
	public class GetViewObjectRestCall : XrmRestCall<IViewObject>
	{
		public string ObjectType { get; }

		public string Gguid { get; }

		public GetViewObjectRestCall(ObjectTypeName objectTypeName, string gguid)
		{
			ObjectType = objectTypeName;
			Gguid = gguid;
		}
	}
}
