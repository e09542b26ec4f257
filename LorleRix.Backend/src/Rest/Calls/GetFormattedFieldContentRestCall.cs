/*
 * Fetches the content of one notes field of a record as a BinaryResponse, with object type, gguid
 * and field name placed into the path and multipart/alternative requested.
 */
using LorleRix.DomainEntity;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("type/{ObjectType}/{Gguid}/notes/{FieldName}")]
    [HttpHeader("Accept", "multipart/alternative")]
    public class GetFormattedFieldContentRestCall : XrmRestCall<BinaryResponse>
    {
        public string ObjectType { get; }
        public GUID Gguid { get;  }
        public FieldName FieldName { get; }

        public GetFormattedFieldContentRestCall(string objectTypeName, GUID gguid, FieldName fieldName)
        {
            ObjectType = objectTypeName;
            Gguid = gguid;
            FieldName = fieldName;
        }
    }
}
