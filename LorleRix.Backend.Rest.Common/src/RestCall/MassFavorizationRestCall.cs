/*
 * Base class for mass favorization calls: the Guids property is POSTed as the JSON body, and
 * subclasses supply the RestPath, which uses ObjectType.
 */
using VelreRa.Attributes;
using System.Collections.Generic;
using System.Linq;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    [HttpMethodPost("Guids"),
     HttpHeader("Content-Type", "application/json")]
    public abstract class MassFavorizationRestCall : XrmRestCall
    {
        public string ObjectType { get; }

        public IEnumerable<GUID> Guids { get; }

        protected MassFavorizationRestCall(string objectType, IEnumerable<GUID> guids)
        {
            ObjectType = objectType;
            // Duplicates are dropped and the rest copied to a list, so the body names each GUID
            // once.
            Guids = guids.Distinct().ToList();
        }
    }
}
