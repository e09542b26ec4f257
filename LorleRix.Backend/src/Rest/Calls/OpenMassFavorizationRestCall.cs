/*
 * Favorites many records of one type through the singular type/{ObjectType}/favorite path, while
 * the base class supplies the method, header and body.
 */
using System.Collections.Generic;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("type/{ObjectType}/favorite")]
    public class OpenMassFavorizationRestCall : MassFavorizationRestCall
    {
        public OpenMassFavorizationRestCall(string objectType, IEnumerable<GUID> guids) : base(objectType, guids)
        {
        }
    }
}
