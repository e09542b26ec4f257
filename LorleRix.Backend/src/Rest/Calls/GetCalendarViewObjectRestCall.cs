/*
 * Fetches one calendar view by its Guid from the v7.0 interface and reads it as an IViewObject.
 */
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    [RestPath("/view/calendar/{Guid}")]
    [RestServerInterfaceVersion("v7.0")]
    public class GetCalendarViewObjectRestCall : XrmRestCall<IViewObject>
    {
        public GUID Guid { get; }
    
        public GetCalendarViewObjectRestCall(GUID guid)
        {
            Guid = guid;
        }
    }
}
