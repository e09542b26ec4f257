/*
 * Abstract base for favoriting many records of one type. The distinct Guids are posted as the JSON
 * body, and each subclass adds its own path.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    [HttpHeader("Content-Type", "application/json")]
    [HttpMethodPost("Guids")]
    public abstract class MassFavorizationRestCall : Calls.Base.XrmRestCall
    {
        public string ObjectType { get; }
        public IEnumerable<GUID> Guids { get; }

        protected MassFavorizationRestCall(string objectType, IEnumerable<GUID> guids)
        {
            ObjectType = objectType;
            // Distinct keeps the first of any duplicates, and ToList fixes the sequence, so each
            // read of the body gives the same GUIDs.
            Guids = guids.Distinct().ToList();
        }
    }
}
