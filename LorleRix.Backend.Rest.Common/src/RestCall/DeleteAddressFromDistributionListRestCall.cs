/*
 * Describes a DELETE that removes one address from a distribution list, with both ids filling the
 * path placeholders of the same names.
 */
using System;
using VelreRa.Attributes;
using LorleRix.Backend.Rest.Common.RestCall.Base;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    [HttpMethodDelete]
    [RestPath("type/gwdistribution/{DistributionListGguid}/address/{AddressGguid}")]
    public class DeleteAddressFromDistributionListRestCall : XrmRestCall
    {
        string DistributionListGguid { get; }
        string AddressGguid { get; }

        public DeleteAddressFromDistributionListRestCall(string distributionListGguid, string addressGguid)
        {
            // Both ids are required because each fills a path segment. A null one throws
            // ArgumentException in the constructor.
            if (distributionListGguid == null ||
                addressGguid == null)
            {
                throw new ArgumentException();
            }

            this.DistributionListGguid = distributionListGguid;
            this.AddressGguid = addressGguid;
        }
    }
}
