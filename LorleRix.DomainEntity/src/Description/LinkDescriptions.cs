using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace LorleRix.DomainEntity.Description
{
    /// <summary>
    /// The link descriptions of an object type, by target object type.
    /// </summary>
    public class LinkDescriptions : ILinkDescriptions
    {
        private readonly Dictionary<ObjectTypeName, IReadOnlyCollection<LinkDescription>> _descriptions = new Dictionary<ObjectTypeName, IReadOnlyCollection<LinkDescription>>();

        /// <summary>
        /// An object type without links gives an empty list.
        /// </summary>
        public IEnumerable<LinkDescription> this[ObjectTypeName targetObjectTypeName] =>
            targetObjectTypeName != null && _descriptions.TryGetValue(targetObjectTypeName, out var descriptions) ? descriptions : Enumerable.Empty<LinkDescription>();

        /// <summary>
        /// Replaces the descriptions stored for the target type.
        /// </summary>
        public void SetDescriptions(ObjectTypeName targetObjectTypeName, IEnumerable<LinkDescription> linkDescriptions)
        {
            _descriptions[targetObjectTypeName] = linkDescriptions.ToList();
        }

        public IEnumerator<KeyValuePair<ObjectTypeName, IReadOnlyCollection<LinkDescription>>> GetEnumerator()
        {
            return _descriptions.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// One link attribute between two object types with its direction, cardinalities and role pairs.
    /// </summary>
    public class LinkDescription
    {
        public string LinkAttribute { get; set; }

        public string LinkAttributeDisplayName { get; set; }

        /// <summary>
        /// As the server names it: BIDIRECTIONAL, SOURCE_TO_TARGET, ...
        /// </summary>
        public string LinkDirection { get; set; }

        public bool Deactivated { get; set; }

        public bool CardinalityLeftUnbounded { get; set; }

        public bool CardinalityRightUnbounded { get; set; }

        public IReadOnlyCollection<LinkRoleDescription> Roles { get; set; }
    }

    /// <summary>
    /// The roles of the two ends of a link.
    /// </summary>
    public class LinkRoleDescription
    {
        public string LeftRole { get; set; }

        public string LeftRoleDisplayName { get; set; }

        public string RightRole { get; set; }

        public string RightRoleDisplayName { get; set; }
    }
}
