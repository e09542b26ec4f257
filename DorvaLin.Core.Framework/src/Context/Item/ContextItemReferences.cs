/*
 * Read-only collection of context item references, built from an array, a single reference or any
 * sequence, with a shared empty instance.
 */
using System.Collections.Generic;
using System.Linq;

namespace DorvaLin.Core.Framework.Context.Item
{
    public class ContextItemReferences: IReadOnlyCollection<ContextItemReference>
    {
        private readonly ContextItemReference[] _contextItemReferences;

        public static ContextItemReferences Single(ContextItemReference contextItemReference)
        {
            return new ContextItemReferences(contextItemReference);
        }

        /// <summary>
        /// Built with no arguments, so the params array is empty and Count is 0.
        /// </summary>
        public static ContextItemReferences None { get; } = new ContextItemReferences();

        public int Count => _contextItemReferences.Length;

        public ContextItemReferences(params ContextItemReference[] contextItemReferences)
        {
            _contextItemReferences = contextItemReferences;
        }
        public ContextItemReferences(IEnumerable<ContextItemReference> contextItemReferences)
        {
            // The sequence is enumerated once here, so later changes to a lazy source do not show
            // up.
            _contextItemReferences = contextItemReferences.ToArray();
        }

        /// <summary>
        /// Yields the references in the order they were passed to the constructor.
        /// </summary>
        public IEnumerator<ContextItemReference> GetEnumerator() => _contextItemReferences.AsEnumerable().GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
