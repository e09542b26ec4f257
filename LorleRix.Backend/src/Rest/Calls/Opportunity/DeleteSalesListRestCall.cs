/*
 * Issues a DELETE to type/{ObjectTypeName}/{Guid} on interface v7.0. Both properties exist to fill
 * those path placeholders, so the object type sent is whatever the caller passes.
 */
#region

using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

#endregion

namespace LorleRix.Backend.Rest.Calls.Opportunity
{
    [RestPath("type/{ObjectTypeName}/{Guid}")]
    [HttpMethodDelete]
    [RestServerInterfaceVersion("v7.0")]
    public sealed class DeleteSalesListRestCall : XrmRestCall
    {
        public ObjectTypeName ObjectTypeName { get; }
        public GUID Guid { get; }

        public DeleteSalesListRestCall(ObjectTypeName objectTypeName, GUID guid)
        {
            ObjectTypeName = objectTypeName;
            Guid = guid;
        }
    }
}
