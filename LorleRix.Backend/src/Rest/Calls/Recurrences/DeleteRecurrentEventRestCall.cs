/*
 * Describes a DELETE on type/{ObjectTypeName}/recurrence/{PeriodGuid}, marked with interface
 * version v7.0. The constructor sets two read-only properties whose names match the path
 * placeholders.
 */
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls.Recurrences
{
    [RestPath("type/{ObjectTypeName}/recurrence/{PeriodGuid}")]
    [HttpMethodDelete]
    [RestServerInterfaceVersion("v7.0")]
    public class DeleteRecurrentEventRestCall : XrmRestCall
    {
        public DeleteRecurrentEventRestCall(ObjectTypeName objectTypeName, GUID periodGuid)
        {
            ObjectTypeName = objectTypeName;
            PeriodGuid = periodGuid;
        }

        public ObjectTypeName ObjectTypeName { get; }

        public GUID PeriodGuid { get; }
    }
}
