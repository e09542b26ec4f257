/*
 * Favorites many records of one type through the type/{ObjectType}/favorites path, while the base
 * class supplies the method, header and body.
 */
using System.Collections.Generic;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("type/{ObjectType}/favorites")]
    public class GwMassFavorizationRestCall : MassFavorizationRestCall
    {
        public GwMassFavorizationRestCall(string objectType, IEnumerable<GUID> guids) : base(objectType, guids)
        {
        }
    }
}
