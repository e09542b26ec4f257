/*
 * Requests an auto number for one field of an object type and reads the reply as AutoNumber. Both
 * constructor values fill the route placeholders of the same names.
 */
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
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
