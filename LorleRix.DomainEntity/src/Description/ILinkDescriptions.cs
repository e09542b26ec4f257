namespace LorleRix.DomainEntity.Description
{
    using System.Collections.Generic;

    /// <summary>Describes the available link attributes for the specified object type</summary>
    public interface ILinkDescriptions : IEnumerable<KeyValuePair<ObjectTypeName, IReadOnlyCollection<LinkDescription>>>
    {
        /// <summary>
        /// Returns the link descriptions for the given object type.
        /// </summary>
        IEnumerable<LinkDescription> this[ObjectTypeName targetObjectTypeName] { get; }
    }
}
