/*
 * Provides a read-only, index-addressable list of context match entries. The constructor copies
 * the given sequence into a private list, so later changes to the source don't show here, and null
 * becomes an empty list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace DorvaLin.Core.DSL.Model.Widget.Property
{
    public class ContextMatchProperties : IReadOnlyList<ContextMatchProperty>
    {
        private readonly List<ContextMatchProperty> _properties;

        public int Count => _properties.Count;
        public ContextMatchProperty this[int index] => _properties[index];

        public ContextMatchProperties(IEnumerable<ContextMatchProperty> contextProperties)
        {
            _properties = new List<ContextMatchProperty>(contextProperties ?? Enumerable.Empty<ContextMatchProperty>());
        }

        public ContextMatchProperties Clone()
        {
            // Each entry's Clone builds a new object type name set, so the copy shares no mutable
            // set with the original.
            return new ContextMatchProperties(_properties.Select(property => property.Clone()));
        }

        public IEnumerator<ContextMatchProperty> GetEnumerator()
        {
            return _properties.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
