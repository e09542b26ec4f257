/*
 * Fetches the map view definition list; the class holds no state and only sets the v3.0 server
 * interface version.
 */
using VelreRa.Attributes;
using LorleRix.Backend.Rest.Common.RestCall.Base;
using LorleRix.Backend.Rest.Common.Attributes;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Common.RestCall
{
    [RestServerInterfaceVersion("v3.0")]
    [RestPath("geodata/view/list")]
	public class GetMapViewDefinitionsRestCall : XrmRestCall<IViewObjectList>
    {
    }
}
