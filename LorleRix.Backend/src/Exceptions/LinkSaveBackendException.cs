/*
 * Collects per-link failures from a save of links, split into creates and deletes, each keyed by
 * the link object that failed.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using LorleRix.DomainEntity;

namespace LorleRix.Backend.Exceptions
{
    public sealed class LinkSaveBackendException : BackendException
    {
        public IReadOnlyDictionary<LinkObject, BackendException> CreateExceptions { get; }

        public IReadOnlyDictionary<LinkObject, BackendException> DeleteExceptions { get; }

        public LinkSaveBackendException(
            Dictionary<LinkObject, BackendException> createExceptions,
            IDictionary<LinkObject, BackendException> deleteExceptions)
        {
            // ReadOnlyDictionary wraps rather than copies, so later changes to the passed
            // dictionaries show through; a null argument throws ArgumentNullException.
            CreateExceptions = new ReadOnlyDictionary<LinkObject, BackendException>(createExceptions);
            DeleteExceptions = new ReadOnlyDictionary<LinkObject, BackendException>(deleteExceptions);
        }

        /// <summary>
        /// Yields create failures first, then delete failures, and re-reads both dictionaries on
        /// every enumeration.
        /// </summary>
        public IEnumerable<BackendException> AllExceptions =>
            CreateExceptions.Values.Concat(DeleteExceptions.Values);
    }
}
