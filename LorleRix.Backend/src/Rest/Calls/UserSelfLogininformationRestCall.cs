/*
 * Requests user/self/logininformation, expects a list of LoginInformationObject, and is marked
 * with UsesClientSpecificProductKey.
 */
using System.Collections.Generic;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("user/self/logininformation")]
    [UsesClientSpecificProductKey]
    public class UserSelfLogininformationRestCall : XrmRestCall<List<LoginInformationObject>>
    {
    }
}
