/*
 * Fetches the list of calendar views from the v7.0 interface as an IViewObjectList.
 */
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("/view/calendar/list")]
    [RestServerInterfaceVersion("v7.0")]
    public class GetCalendarViewListRestCall : XrmRestCall<IViewObjectList>
    {
    }
}
