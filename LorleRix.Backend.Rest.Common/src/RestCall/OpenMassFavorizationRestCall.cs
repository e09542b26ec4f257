/*
 * Sends the mass favorization POST to the singular type/{ObjectType}/favorite path; the base
 * constructor stores the type and deduplicated GUIDs.
 */
using VelreRa.Attributes;
using System.Collections.Generic;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    [RestPath("type/{ObjectType}/favorite")]
    public class OpenMassFavorizationRestCall : MassFavorizationRestCall
    {
        public OpenMassFavorizationRestCall(string objectType, IEnumerable<GUID> guids) : base(objectType, guids)
        {
        }
    }
}
