/*
 * Sends the mass favorization POST to the plural type/{ObjectType}/favorites path; the base
 * constructor stores the object type and deduplicated GUIDs.
 */
using VelreRa.Attributes;
using System.Collections.Generic;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    [RestPath("type/{ObjectType}/favorites")]
    public class GwMassFavorizationRestCall : MassFavorizationRestCall
    {
        public GwMassFavorizationRestCall(string objectType, IEnumerable<GUID> guids) : base(objectType, guids)
        {
        }
    }
}
