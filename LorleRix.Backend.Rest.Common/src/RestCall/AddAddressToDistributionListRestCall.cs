/*
 * Describes a POST request that adds addresses to a distribution list. The attributes set a JSON
 * content type, give a route containing a list id placeholder, and name AddressGuids in the POST
 * attribute, while the constructor checks both inputs first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelreRa.Attributes;
using LorleRix.Backend.Rest.Common.RestCall.Base;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    [HttpHeader("Content-Type", "application/json; charset=UTF-8")]
    [HttpMethodPost(nameof(AddressGuids))]
    [RestPath("type/gwdistribution/{DistributionListGuid}/address")]
    public class AddAddressToDistributionListRestCall : XrmRestCall
    {
        /// <summary>
        /// Its name matches the {DistributionListGuid} placeholder in the RestPath route.
        /// </summary>
        public string DistributionListGuid { get; }
        public IEnumerable<string> AddressGuids { get; }

        /// <summary>
        /// Rejects a blank list id and a null or empty address collection before any request is
        /// built.
        /// </summary>
        public AddAddressToDistributionListRestCall(string distributionListGuid, IEnumerable<string> addressGuids)
        {
            if (string.IsNullOrWhiteSpace(distributionListGuid) ||
                addressGuids == null ||
                !addressGuids.Any())
            {
                throw new ArgumentException();
            }

            this.DistributionListGuid = distributionListGuid;
            // The collection reference is kept as given, so later changes by the caller show
            // through.
            this.AddressGuids = addressGuids;
        }
    }
}
