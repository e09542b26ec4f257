/*
 * Requests the list of database descriptions with a GET on the v6.0 interface, and it takes no
 * parameters.
 */
using System.Collections.Generic;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("databases")]
    [RestServerInterfaceVersion("v6.0")]
    [HttpMethodGet]
    public class GetDatabasesRestCall : XrmRestCall<List<DatabaseDescription>>
    {
    }
}
