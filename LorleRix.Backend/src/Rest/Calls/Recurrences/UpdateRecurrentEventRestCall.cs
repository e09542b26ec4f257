/*
 * Updates a recurrence by PUTting the base class's Content to
 * type/{ObjectTypeName}/recurrence/{PeriodGuid}. Apart from the period GUID, every argument goes
 * unchanged to the base, which also supplies the If-Match header and reads the returned GUID.
 */
#region

using System.Collections.Generic;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Recurrences;

#endregion

namespace LorleRix.Backend.Rest.Calls.Recurrences
{
    [HttpMethodPut("Content")]
    [RestPath("type/{ObjectTypeName}/recurrence/{PeriodGuid}")]
    public class UpdateRecurrentEventRestCall : SaveRecurrentEventRestCallBase
    {
        /// <summary>
        /// PeriodGuid fills the {PeriodGuid} path placeholder, while the reference event itself is
        /// sent in the body.
        /// </summary>
        public GUID PeriodGuid { get; }

        public UpdateRecurrentEventRestCall(ObjectTypeName objectTypeName, GUID periodGuid,
            IDataObject referenceEvent, IReadOnlyCollection<string> tagsToAssign,
            IReadOnlyCollection<string> tagsToUnassign, IReadOnlyCollection<LinkObject> linksToAssign,
            IReadOnlyCollection<LinkObject> linksToUnassign, RecurrentEventUpdateType? updateType)
            : base(objectTypeName, referenceEvent, tagsToAssign, tagsToUnassign, linksToAssign, linksToUnassign,
                updateType)
        {
            PeriodGuid = periodGuid;
        }
    }
}
