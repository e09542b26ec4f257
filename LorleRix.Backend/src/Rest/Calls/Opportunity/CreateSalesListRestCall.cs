/*
 * Creates a sales list through the shared create-object base on server interface v7.0. The
 * server's generic object tag is converted into a SalesListTag that carries over its type name,
 * GGUID and ETag.
 */
#region

using LorleRix.Backend.Rest.Attributes;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Opportunity;

#endregion

namespace LorleRix.Backend.Rest.Calls.Opportunity
{
    [RestServerInterfaceVersion("v7.0")]
    public sealed class CreateSalesListRestCall : CreateObjectRestCallBase<ISalesList, SalesListTag>
    {
        public CreateSalesListRestCall(ISalesList salesList)
            : base(salesList)
        {
        }

        protected override SalesListTag CreateObjectTag(DataObjectTag dataObjectTag)
        {
            return new SalesListTag(dataObjectTag.ObjectTypeName, dataObjectTag.GGUID, dataObjectTag.ETag);
        }
    }
}
