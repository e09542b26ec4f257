/*
 * Requests every dependent data object of one type that belongs to a parent object, identified by
 * the parent's type name and guid. The three constructor arguments fill the path placeholders
 * directly.
 */
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("type/{ParentObjectTypeName}/{ParentGuid}/dependenttype/{DependentDataObjectTypeName}/full")]
    public class GetDependentDataObjectsRestCall : XrmRestCall<DataObjectList>
    {
        public ObjectTypeName ParentObjectTypeName { get; }
        public GUID ParentGuid { get; }
        public ObjectTypeName DependentDataObjectTypeName { get; }

        public GetDependentDataObjectsRestCall(ObjectTypeName parentObjectTypeName, GUID parentGuid,
            ObjectTypeName dependentDataObjectTypeName)
        {
            ParentObjectTypeName = parentObjectTypeName;
            ParentGuid = parentGuid;
            DependentDataObjectTypeName = dependentDataObjectTypeName;
        }
    }
}
