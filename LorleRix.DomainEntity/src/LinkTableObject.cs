using System.Collections.Generic;
using Newtonsoft.Json;
using LorleRix.DomainEntity.Converters;

namespace LorleRix.DomainEntity
{
    /// <summary>
    /// A link as the link table stores it: a left and a right side and a table direction.
    /// </summary>
    public class LinkTableObject
    {
        public LinkObject.Side Left { get; }

        public LinkObject.Side Right { get; }

        public string Attribute { get; }

        public LinkTableDirection Direction { get; }

        private LinkTableObject(LinkObject.Side left, LinkObject.Side right, string attribute, LinkTableDirection direction)
        {
            Left = left;
            Right = right;
            Attribute = attribute;
            Direction = direction;
        }

        public static LinkTableObject CreateExact(ObjectTypeName leftObjectTypeName, GUID leftGuid, ObjectTypeName rightObjectTypeName, GUID rightGuid, string attribute, LinkTableDirection direction)
        {
            return CreateExact(leftObjectTypeName, leftGuid, null, rightObjectTypeName, rightGuid, null, attribute, direction);
        }

        public static LinkTableObject CreateExact(ObjectTypeName leftObjectTypeName, GUID leftGuid, string leftRole, ObjectTypeName rightObjectTypeName, GUID rightGuid, string rightRole, string attribute, LinkTableDirection direction)
        {
            return new LinkTableObject(new LinkObject.Side(leftObjectTypeName, leftGuid, leftRole), new LinkObject.Side(rightObjectTypeName, rightGuid, rightRole), attribute, direction);
        }

        /// <summary>
        /// The link with its ends ordered so that the direction reads from left to right.
        /// </summary>
        public static LinkTableObject CreateLeftToRightOrdered(LinkObject link)
        {
            return FromOrdered(OrderedLinkObject.CreateLeftToRightOrdered(link));
        }

        /// <summary>
        /// The link with its ends ordered by the comparer of their object types.
        /// </summary>
        public static LinkTableObject CreateTableOrdered(LinkObject link, IComparer<ObjectTypeName> linkTableComparer)
        {
            return FromOrdered(OrderedLinkObject.CreateTableOrdered(link, linkTableComparer));
        }

        private static LinkTableObject FromOrdered(OrderedLinkObject ordered)
        {
            return new LinkTableObject(ordered.Left, ordered.Right, ordered.Attribute, ordered.Direction.ToLinkTableDirection());
        }

        /// <summary>
        /// The same link seen from the other end.
        /// </summary>
        public LinkTableObject Reverse()
        {
            return new LinkTableObject(Right, Left, Attribute, Direction.Reverse());
        }
    }

    /// <summary>
    /// Links as the server's link list delivers them. Serialised through LinkTableObjectListConverter.
    /// </summary>
    [JsonConverter(typeof(LinkTableObjectListConverter))]
    public class LinkTableObjectList : List<LinkTableObject>
    {
        public LinkTableObjectList(IEnumerable<LinkTableObject> links)
            : base(links)
        {
        }
    }

    /// <summary>
    /// Links of a record.
    /// </summary>
    public class LinkObjectList : List<LinkObject>
    {
        public LinkObjectList()
        {
        }

        public LinkObjectList(IEnumerable<LinkObject> links)
            : base(links)
        {
        }
    }

    public static class LinkTableDirectionExtensions
    {
        public static LinkDirection ToLinkDirection(this LinkTableDirection direction)
        {
            return (LinkDirection)(int)direction;
        }

        public static LinkTableDirection ToLinkTableDirection(this LinkDirection direction)
        {
            return (LinkTableDirection)(int)direction;
        }

        /// <summary>
        /// The direction seen from the other end; bidirectional stays bidirectional.
        /// </summary>
        public static LinkTableDirection Reverse(this LinkTableDirection direction)
        {
            return direction.ToLinkDirection().Reverse().ToLinkTableDirection();
        }
    }

    /// <summary>
    /// Which links of a record to query: by attribute, direction and roles; null matches any.
    /// </summary>
    public class LinkQueryDescription
    {
        public string Attribute { get; set; }

        public LinkDirection? Direction { get; set; }

        public string SourceRole { get; set; }

        public string TargetRole { get; set; }
    }

    /// <summary>
    /// A parent of a record in a link hierarchy.
    /// </summary>
    public class HierarchicalLinkParent
    {
        [JsonProperty("objectType")]
        public ObjectTypeName ObjectTypeName { get; }

        [JsonProperty("gguid")]
        public GUID Guid { get; }

        [JsonProperty("caption")]
        public string Caption { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonConstructor]
        public HierarchicalLinkParent(ObjectTypeName objectTypeName, GUID guid, string caption, string description)
        {
            ObjectTypeName = objectTypeName;
            Guid = guid;
            Caption = caption;
            Description = description;
        }
    }

    /// <summary>
    /// The parents of a record in a link hierarchy, nearest first.
    /// </summary>
    public class HierarchicalLinkParentList : List<HierarchicalLinkParent>
    {
        public HierarchicalLinkParentList()
        {
        }

        public HierarchicalLinkParentList(IEnumerable<HierarchicalLinkParent> parents)
            : base(parents)
        {
        }
    }
}
