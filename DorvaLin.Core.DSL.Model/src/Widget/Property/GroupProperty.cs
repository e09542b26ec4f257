/*
 * A header action standing for a group, read from the "group" and "contributionPointId" fields or
 * given directly.
 */
using Newtonsoft.Json.Linq;

namespace DorvaLin.Core.DSL.Model.Widget.Property
{
    public class GroupProperty : HeaderActionProperty
    {
        public string ContributionPointId { get; }

        public GroupProperty(JObject groupJson) : base(groupJson)
        {
            Id = groupJson.Value<string>("group");
            ContributionPointId = groupJson.Value<string>("contributionPointId");
        }

        /// <summary>
        /// A null JObject makes HeaderActionProperty skip all JSON parsing.
        /// </summary>
        public GroupProperty(string id, string contributionPointId) : base((JObject)null)
        {
            Id = id;
            ContributionPointId = contributionPointId;
        }
    }
}
