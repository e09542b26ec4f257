/*
 * Defines the shared base for backend link handlers. Subclasses supply the link settings and the
 * link behaviour as abstract members: the general link attribute, the direction and ordering
 * flags, direction resolution, reading and writing link query result parameters, the link table
 * comparer, hardcoded hierarchy descriptions and parent summaries. The class itself adds only two
 * string-joining helpers that skip missing values. ConcatenateFields reads record fields and
 * passes them to Concatenate.
 */
using System.Collections.Generic;
using System.Linq;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Description;

namespace LorleRix.Backend.Services.Linking
{
    /// <summary>
    /// Every abstract member must be implemented by a concrete handler; the base class holds no
    /// state.
    /// </summary>
    public abstract class BackendLinkHandlerBase : IBackendLinkHandler
    {
        public abstract string GeneralLinkAttribute { get; }
        public abstract bool LinkDescriptionContainsEffectiveDirectionForDirectedLinks { get; }
        public abstract bool LinkDescriptionContainsEffectiveOrderingForBidirectionalLinks { get; }
        public abstract bool StrictDirectionMatchingForDirectedLinksBetweenDifferentTypes { get; }
        public abstract LinkDescriptionDirection ResolveEffectiveLinkDescriptionDirection(
            LinkDescription linkDescription,
            ObjectTypeName sourceObjectTypeName,
            ObjectTypeName targetObjectTypeName
        );

        /// <summary>
        /// The out parameters match the inputs of SetLinkQueryResultParameters, except that the
        /// setter also takes a LinkTableDirection.
        /// </summary>
        public abstract void ResolveLinkQueryResultParameters(IDataObject linkQueryResultDataObject,
            ObjectTypeName sourceObjectTypeName, ObjectTypeName targetObjectTypeName,
            out string attribute, out LinkDirection effectiveLinkDirection, out string sourceRole, out string targetRole);

        public abstract IComparer<ObjectTypeName> LinkTableNameComparer { get; }
        public abstract bool LinkTableContainsBothDirectionsForLinksBetweenSameType { get; }

        public abstract void SetLinkQueryResultParameters(IDataObject linkQueryResultDataObject,
            ObjectTypeName sourceObjectTypeName, ObjectTypeName targetObjectTypeName,
            string attribute, LinkDirection effectiveLinkDirection, LinkTableDirection linkTableDirection,
            string sourceRole, string targetRole);

        public abstract HardcodedHierarchyDescription GetHardcodedHierarchyDescription(
            ObjectTypeName objectTypeName);

        public abstract ParentSummary GenerateParentSummary(IDataObject parentDataObject);

        /// <summary>
        /// Null and empty values are dropped before joining, so no doubled or trailing separators
        /// appear. For example, ", " with "A", null, "" and "B" gives "A, B". If every value is
        /// empty, the result is an empty string.
        /// </summary>
        protected string Concatenate(string separator, params string[] values)
        {
            return string.Join(separator, values.Where(value => !string.IsNullOrEmpty(value)));
        }

        /// <summary>
        /// Joins the text values of the given fields of the record in the same way.
        /// </summary>
        protected string ConcatenateFields(IDataObject dataObject, string separator, params FieldName[] fieldNames)
        {
            // Each field is read as a string in the order given, and fields that come back null or
            // empty disappear from the result instead of leaving a gap.
            return Concatenate(separator, fieldNames.Select(fieldName => dataObject.GetField<string>(fieldName)).ToArray());
        }
    }
}
