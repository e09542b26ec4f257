using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    /// <summary>
    /// Rest Call um die Map-Ansichten vom Server abzurufen. An diesem Rest-Call landen
    /// alle alten Clients, die noch v3.0 sprechen.
    /// </summary>
    [RestServerInterfaceVersion("v3.0")]
    [RestPath("geodata/view/list")]
    public class GetMapViewDefinitionsRestCall : XrmRestCall<IViewObjectList>
    {
        // keine property deklariert weil der Rest Call keine Parameter benötigt.
    }
}
