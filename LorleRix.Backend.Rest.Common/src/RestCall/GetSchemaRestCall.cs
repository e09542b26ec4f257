/*
 * Requests the schema of one object type. The include-treesuggests query flag is tied to
 * IncludeTreeSuggests, which stays false until a caller sets it.
 */
using VelreRa.Attributes;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity.Schema;

namespace LorleRix.Backend.Rest.Common.RestCall
{
  [RestPath("type/{ObjectType}/schema")]
  [QueryFlag("include-treesuggests", "IncludeTreeSuggests")]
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
