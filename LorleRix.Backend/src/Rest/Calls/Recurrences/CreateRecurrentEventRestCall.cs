/*
 * Builds a POST to type/{ObjectTypeName}/recurrence whose body is the Content member, which is not
 * declared here. The constructor passes default for the base constructor's fourth, sixth and
 * seventh arguments and supplies only the type, reference event, tags and links.
 */
using System.Collections.Generic;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls.Recurrences
{
    [HttpMethodPost(nameof(Content))]
    [RestPath("type/{ObjectTypeName}/recurrence")]
    public class CreateRecurrentEventRestCall : SaveRecurrentEventRestCallBase
    {
        public CreateRecurrentEventRestCall(ObjectTypeName objectTypeName, IDataObject referenceEvent, IReadOnlyCollection<string> tags, IReadOnlyCollection<LinkObject> links)
            : base(objectTypeName, referenceEvent, tags, default, links, default, default)
        {
            
        }
    }
}
