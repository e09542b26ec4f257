using DorvaLin.Core.DSL.Model.Data;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Parents.Search
{
    /// <summary>
    /// Describes one parent search: either linked records of a given parent, when ParentObjectType
    /// and ParentLinkQueryDescription are both set, or a plain search over SearchObjectType with an
    /// optional Query.
    /// </summary>
    public class ParentSearchDescription
    {
        /// <summary>
        /// The object type of the entities that will be searched.
        /// </summary>
        public ObjectType SearchObjectType { get; }

        /// <summary>
        /// Indicates the object type of the parent.
        /// </summary>
        public ObjectType ParentObjectType { get; }

        /// <summary>
        /// Indicates the guid of the parent.
        /// </summary>
        public GUID ParentGuid { get; }

        /// <summary>
        /// Contains additional link information.
        /// </summary>
        public LinkQueryDescription ParentLinkQueryDescription { get; }

        /// <summary>
        /// Alternative to <see cref="ParentLinkQueryDescription"/>.
        /// Used to search parents without source parent given.
        /// </summary>
        public Query Query { get; }

        /// <summary>
        /// Only the searched object type is needed; the other values stay null when the search is
        /// not tied to a source parent.
        /// </summary>
        public ParentSearchDescription(
            ObjectType searchObjectType,
            ObjectType parentObjectType = null,
            GUID parentGuid = null,
            LinkQueryDescription parentLinkQueryDescription = null,
            Query query = null)
        {
            SearchObjectType = searchObjectType;
            ParentObjectType = parentObjectType;
            ParentGuid = parentGuid;
            ParentLinkQueryDescription = parentLinkQueryDescription;
            Query = query;
        }
    }
}
