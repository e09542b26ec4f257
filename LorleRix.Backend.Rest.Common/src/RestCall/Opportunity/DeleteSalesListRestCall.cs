/*
 * Sends a DELETE for one object, addressed by its type name and GUID in the path, under interface
 * version 7.0. The call takes any type name and does not limit it to sales lists.
 */
using VelreRa.Attributes;
using LorleRix.Backend.Rest.Common.Attributes;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall.Opportunity
{
    [RestPath("type/{ObjectTypeName}/{Guid}")]
    [HttpMethodDelete]
    [RestServerInterfaceVersion("v7.0")] // Can be used as from version 7.0.0
    public sealed class DeleteSalesListRestCall : XrmRestCall
    {
        public DeleteSalesListRestCall(ObjectTypeName objectTypeName, GUID guid)
        {
            this.ObjectTypeName = objectTypeName;
            this.Guid = guid;
        }

        public ObjectTypeName ObjectTypeName { get; }

        public GUID Guid { get; }
    }
}
