/*
 * Marks one data object as recently used with a POST to type/{ObjectTypeName}/{Gguid}/recent.
 */
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls
{
    [HttpMethodPost]
    [RestPath("type/{ObjectTypeName}/{Gguid}/recent")]
    public class MarkDataObjectAsRecentlyUsedRestCall : XrmRestCall
    {
        public string ObjectTypeName { get; }
        public string Gguid { get; }

        public MarkDataObjectAsRecentlyUsedRestCall(ObjectTypeName objectTypeName, GUID gguid)
        {
            // Both values are stored as strings through conversions from ObjectTypeName and GUID,
            // and they fill the path placeholders.
            ObjectTypeName = objectTypeName;
            Gguid = gguid;
        }
    }
}
