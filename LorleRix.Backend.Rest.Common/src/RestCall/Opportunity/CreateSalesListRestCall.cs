/*
 * Creates a sales list through the generic create-object base, declared for interface version 7.0.
 * The new object's GUID and ETag are wrapped in a SalesListTag.
 */
using LorleRix.Backend.Rest.Common.Attributes;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Opportunity;

namespace LorleRix.Backend.Rest.Common.RestCall.Opportunity
{
    [RestServerInterfaceVersion("v7.0")] // Can be used as from version 7.0.0
    public sealed class CreateSalesListRestCall : CreateObjectRestCallBase<ISalesList, SalesListTag>
    {
        public CreateSalesListRestCall(ISalesList salesList)
            : base(salesList)
        { }

        protected override SalesListTag CreateObjectTag(GUID guid, string etag)
        {
            return new SalesListTag((ObjectTypeName)ObjectTypeName, new GUID((string)guid), etag);
        }
    }
}
