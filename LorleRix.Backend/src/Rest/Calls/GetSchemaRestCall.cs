/*
 * Describes the request for one object type's schema, with the type in the path and an optional
 * include-treesuggests flag taken from IncludeTreeSuggests.
 */
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity.Schema;

namespace LorleRix.Backend.Rest.Calls
{
	[RestPath("type/{ObjectType}/schema")]
	[QueryFlag("include-treesuggests", nameof(IncludeTreeSuggests))]
	public class GetSchemaRestCall : XrmRestCall<Schema>
	{
		public bool IncludeTreeSuggests { get; set; }

		public string ObjectType { get; }

		public GetSchemaRestCall(string objectType)
		{
			ObjectType = objectType;
		}
	}
}
