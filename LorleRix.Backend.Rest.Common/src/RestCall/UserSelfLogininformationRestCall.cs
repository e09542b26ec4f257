/*
 * Fetches the current user's login information as a list, marked to use the device-specific
 * product key.
 */
using System.Collections.Generic;
using VelreRa.Attributes;
using LorleRix.Backend.Rest.Common.Attributes;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    [RestPath("/user/self/logininformation")]
    [UsesDeviceSpecificProductKey]
    public class UserSelfLogininformationRestCall : XrmRestCall<List<LoginInformationObject>>
    {
    }
}
