/*
 * Searches smart tags at tags under interface version v7.0, mapping each settable filter and the
 * paging values to a query value. The type and both boolean flags go through computed string
 * properties, so an unset filter gives null instead of a default string.
 */
using VelreRa.Extensions;
using LorleRix.Backend.Rest.Attributes;
using LorleRix.Backend.Rest.Calls.Base;
using LorleRix.DomainEntity.Tagging;

namespace LorleRix.Backend.Rest.Calls.Tagging
{
    [HttpMethodGet]
    [RestServerInterfaceVersion("v7.0")]
    [RestPath("tags")]
    [QueryParameter("type", "{" + nameof(RawType) + "}")]
    [QueryParameter("value", "{" + nameof(Value) + "}")]
    [QueryParameter("source", "{" + nameof(Source) + "}")]
    [QueryParameter("category", "{" + nameof(Category) + "}")]
    [QueryParameter("any", "{" + nameof(Any) + "}")]
    [QueryParameter("page", "{" + nameof(Page) + "}")]
    [QueryParameter("entries-per-page", "{" + nameof(EntriesPerPage) + "}")]
    [QueryParameter("include-deactivated", "{" + nameof(IncludeDeactivatedString) + "}")]
    [QueryParameter("include-status-fields", "{" + nameof(IncludeStatusFieldsString) + "}")]
    public class SearchSmartTagsRestCall : XrmRestCall<SmartTagList>, IETagRestCall
    {
        public string IfNoneMatchEtag { get; set; }

        public SmartTagType? Type { get; set; }

        /// <summary>
        /// Null when Type is unset or Unknown, so no type filter is sent.
        /// </summary>
        public string RawType => GetRawType();

        public string Value { get; set; }

        public string Source { get; set; }

        public string Category { get; set; }

        public string Any { get; set; }

        public int? Page { get; set; }

        public int? EntriesPerPage { get; set; }

        public bool IncludeDeactivated { get; set; }

        /// <summary>
        /// False maps to null, never to "false". Example: IncludeDeactivated false gives null, and
        /// true gives "true".
        /// </summary>
        public string IncludeDeactivatedString => IncludeDeactivated ? "true" : null;

        public bool IncludeStatusFields { get; set; }

        /// <summary>
        /// Follows the same mapping: only true produces a value.
        /// </summary>
        public string IncludeStatusFieldsString => IncludeStatusFields ? "true" : null;

        /// <summary>
        /// Unknown is checked first, because Type?.ToStringValue() on its own would still turn
        /// Unknown into a string.
        /// </summary>
        private string GetRawType()
        {
            return Type is { } value && value == SmartTagType.Unknown ? null : Type?.ToStringValue();
        }
    }
}
