/*
 * Lists the available databases with a GET to the v6.0 interface, marked as needing no
 * authentication.
 */
using System.Collections.Generic;
using VelreRa.Attributes;
using LorleRix.Backend.Rest.Common.Attributes;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    [HttpMethodGet]
    [NoAuthentication]
    [RestPath("databases")]
    [RestServerInterfaceVersion("v6.0")]
    public class GetDatabasesCall : XrmRestCall<List<DatabaseDescription>> { }
}
