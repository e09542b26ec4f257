/*
 * Looks up objects of a target type linked to one source object, with entries-per-page fixed at 1.
 * Every link value is captured in the constructor.
 */
using VelreRa.Attributes;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
	[RestPath("type/{TargetType}/full")]
	[QueryParameter(name: "linked-to", value: "{SourceGuid}")]
	[QueryParameter(name: "linked-to-type", value: "{SourceType}")]
	[QueryParameter(name: "linked-to-attributes", value: "{Attribute}")]
	[QueryParameter(name: "linked-to-roles1", value: "{Role1}")]
	[QueryParameter(name: "linked-to-roles2", value: "{Role2}")]
	[QueryParameter(name: "entries-per-page", value: "1")]
	public class GetLinkedToDataObjectRestCall : XrmRestCall<DataObjectList>
	{
		public string SourceType { get; }
		public string SourceGuid { get; }
		public string TargetType { get; }
		public string Attribute { get; }
		public string Role1 { get; }
		public string Role2 { get; }

		public GetLinkedToDataObjectRestCall(ObjectTypeName sourceObjectTypeName,
			GUID sourceGuid,
			ObjectTypeName targetObjectTypeName,
			LinkQueryDescription linkQueryDescription, bool supportsLinkQueriesWithRoles)
		{
			SourceType = sourceObjectTypeName;
			SourceGuid = sourceGuid;
			TargetType = targetObjectTypeName;
			// Without a link query description, the attribute and both roles stay null.
			Attribute = linkQueryDescription?.Attribute;
			// Roles are set only when the caller reports role support. roles1 carries the target
			// role and roles2 the source role.
			if (linkQueryDescription != null && supportsLinkQueriesWithRoles)
			{
				Role1 = linkQueryDescription.TargetRole;
				Role2 = linkQueryDescription.SourceRole;
			}
		}
	}
}
