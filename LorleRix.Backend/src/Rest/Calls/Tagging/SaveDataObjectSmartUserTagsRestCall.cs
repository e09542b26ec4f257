/*
 * Posts a JSON change set of user tags for one data object to
 * type/{ObjectTypeName}/{Gguid}/tags/user under v7.0. Added tags go under assign and removed tags
 * under unassign.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Rest.Calls.Tagging
{
    [HttpMethodPost(nameof(PostBody))]
    [RestServerInterfaceVersion("v7.0")]
    [HttpHeader("Content-Type", "application/json")]
    [RestPath("type/{ObjectTypeName}/{Gguid}/tags/user")]
    public class SaveDataObjectSmartUserTagsRestCall : XrmRestCall
    {
        public SaveDataObjectSmartUserTagsRestCall(ObjectTypeName objectTypeName, string gguid,
            IReadOnlyCollection<string> addedTags, IReadOnlyCollection<string> removedTags)
        {
            ObjectTypeName = (string)objectTypeName;
            Gguid = gguid;
            // A null or empty collection leaves its key out. Example: added {x} with nothing
            // removed gives {"assign":["x"]}, and with both empty the body stays {}.
            if (addedTags != null && addedTags.Any())
                PostBody["assign"] = new JArray(addedTags);
            if (removedTags != null && removedTags.Any())
                PostBody["unassign"] = new JArray(removedTags);
        }

        public string ObjectTypeName { get; }

        public string Gguid { get; }

        /// <summary>
        /// The initializer runs before the constructor body, so PostBody already exists when the
        /// constructor fills it.
        /// </summary>
        public JObject PostBody { get; } = new JObject();
    }
}
