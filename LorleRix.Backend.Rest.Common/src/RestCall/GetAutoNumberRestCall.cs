/*
 * Requests an auto number for one field of an object type. Both values keep their domain types and
 * are named like the path placeholders.
 */
using VelreRa.Attributes;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    [RestPath("type/{ObjectTypeName}/autonumber/{Fieldname}")]
    public class GetAutoNumberRestCall : XrmRestCall<AutoNumber>
    {
        public ObjectTypeName ObjectTypeName { get; }

        public FieldName Fieldname { get; }

        public GetAutoNumberRestCall(ObjectTypeName objectTypeName, FieldName fieldName)
        {
            ObjectTypeName = objectTypeName;
            Fieldname = fieldName;
        }
    }
}
