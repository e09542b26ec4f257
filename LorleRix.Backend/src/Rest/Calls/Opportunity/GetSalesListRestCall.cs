/*
 * Reads one object from type/{ObjectTypeName}/{Guid} on interface v7.0 and returns it as a
 * SalesList. The two properties are public so the path placeholders can be filled from them by
 * name.
 */
#region

using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Opportunity;

#endregion

namespace LorleRix.Backend.Rest.Calls.Opportunity
{
    [RestPath("type/{ObjectTypeName}/{Guid}")]
    [RestServerInterfaceVersion("v7.0")]
    public sealed class GetSalesListRestCall : XrmRestCall<SalesList>
    {
        public GUID Guid { get; }
        public ObjectTypeName ObjectTypeName { get; }

        public GetSalesListRestCall(ObjectTypeName objectTypeName, GUID guid)
        {
            Guid = guid;
            ObjectTypeName = objectTypeName;
        }
    }
}
