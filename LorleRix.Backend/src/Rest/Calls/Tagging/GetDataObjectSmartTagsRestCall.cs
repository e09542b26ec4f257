/*
 * Describes a v7.0 GET of one data object's smart tags at type/{ObjectTypeName}/{Gguid}/tags,
 * optionally filtered by the type and source query values. The constructor converts the typed name
 * and GUID to strings with explicit casts for the path.
 */
using VelreRa.Extensions;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Tagging;

namespace LorleRix.Backend.Rest.Calls.Tagging
{
    [HttpMethodGet]
    [RestServerInterfaceVersion("v7.0")]
    [RestPath("type/{ObjectTypeName}/{Gguid}/tags")]
    [QueryParameter("type", "{"+nameof(RawType)+"}")]
    [QueryParameter("source", "{"+nameof(Source)+"}")]
    public class GetDataObjectSmartTagsRestCall : XrmRestCall<SmartTagList>, IETagRestCall
    {
        public GetDataObjectSmartTagsRestCall(ObjectTypeName objectTypeName, GUID gguid)
        {
            ObjectTypeName = (string)objectTypeName;
            Gguid = (string)gguid;
        }

        public string IfNoneMatchEtag { get; set; }

        public string ObjectTypeName { get; }

        public string Gguid { get; }

        public SmartTagType? Type { get; set; }

        /// <summary>
        /// Recomputed on every read, so a change to Type after construction is reflected in the
        /// query.
        /// </summary>
        public string RawType => GetRawType();

        public string Source { get; set; }

        /// <summary>
        /// A null Type also yields null, through the null-conditional call.
        /// </summary>
        private string GetRawType()
        {
            // Unknown maps to null rather than its string value; any other value uses ToStringValue.
            return Type is { } value && value == SmartTagType.Unknown ? null : Type?.ToStringValue();
        }
    }
}
