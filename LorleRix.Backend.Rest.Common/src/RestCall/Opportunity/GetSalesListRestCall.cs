/*
 * Reads one object by type name and GUID under interface version 7.0, with the response typed as
 * SalesList.
 */
using VelreRa.Attributes;
using LorleRix.Backend.Rest.Common.Attributes;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Opportunity;

namespace LorleRix.Backend.Rest.Common.RestCall.Opportunity
{
    /// <summary>
    /// Both path placeholders are filled from the public properties of the same names.
    /// </summary>
    [RestPath("type/{ObjectTypeName}/{Guid}")]
    [RestServerInterfaceVersion("v7.0")] // Can be used as from version 7.0.0
    public sealed class GetSalesListRestCall : XrmRestCall<SalesList>
    {
        public GetSalesListRestCall(ObjectTypeName objectTypeName, GUID guid)
        {
            this.Guid = guid;
            this.ObjectTypeName = objectTypeName;
        }

        public GUID Guid { get; }
        public ObjectTypeName ObjectTypeName { get; }
    }
}
