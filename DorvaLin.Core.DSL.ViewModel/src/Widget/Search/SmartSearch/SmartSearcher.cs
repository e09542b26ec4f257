/*
 * Runs backend smart searches over a set of object types, optionally narrowed by a type keyword
 * typed before the search text. The searchable types are computed on first use from the session's
 * smart-search settings. They are intersected with the types the object type repository knows,
 * stripped of blocked types, and held in a session-aware lazy value. Entered text is split by a
 * regex into a first word and the rest. The first word becomes the filter only when the resolver
 * maps it to an available type; otherwise the whole text is the term. The term must be non-blank
 * and at least two characters long before the backend is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.Core.Base;
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using LorleRix.Backend;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Search.SmartSearch
{
    public partial class SmartSearcher : ISmartSearcher
    {
        /// <summary>
        ///     The minimum search length
        /// </summary>
        private const int MINIMUM_SEARCH_LENGTH = 2;

        private readonly IBackend _backend;
        private readonly ISmartSearchTypeParameterResolver _smartSearchTypeParameterResolver;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;

        private readonly ISession _session;
        /// <summary>
        /// The value is built by CreateParameters through the cache manager passed to the
        /// constructor, and read through Parameters.
        /// </summary>
        private readonly SessionAwareLazy<SmartSearcherParameters> _parametersLazy;

        private SmartSearcherParameters Parameters => _parametersLazy.Value;

        /// <summary>
        /// This matches optional leading whitespace, a run of word characters as the filter, at
        /// least one whitespace character, and then the rest. For example, "  acc  smith " gives
        /// filter "acc" and term "smith ", which is trimmed later. Plain "acc" has no trailing
        /// whitespace, so it does not match.
        /// </summary>
        private readonly Regex _filteredSearchRegex =
            new Regex(@"^\s*(?<filter>\w+)\s+(?<searchTerm>.*)");

        /// <summary>
        ///     a list of all object types that should by default be blocked from the smart search results
        ///     (in case all objecttypes are selected by the user) because the set of users would be to big or
        ///     not relevant for the user
        /// </summary>
        private static readonly ObjectTypeName[] _blacklistedObjectTypeNames =
            {
                ObjectTypeNames.OpportunityPosition
            };

        /// <summary>
        ///     Creates a new instance of <see cref="SmartSearcher" />.
        /// </summary>
        public SmartSearcher(IBackend backend, ISmartSearchTypeParameterResolver smartSearchTypeParameterResolver, IObjectTypeDefinitionRepository objectTypeDefinitionRepository, ISession session, ISessionAwareCacheManager sessionAwareCacheManager)
        {
            _backend = backend;
            _smartSearchTypeParameterResolver = smartSearchTypeParameterResolver;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _session = session;

            _parametersLazy = new SessionAwareLazy<SmartSearcherParameters>(sessionAwareCacheManager, CreateParameters);
        }

        private SmartSearcherParameters CreateParameters()
        {
            return new SmartSearcherParameters(CalculateAvailableObjectTypeNames().ToArray());
        }

        private IEnumerable<ObjectTypeName> CalculateAvailableObjectTypeNames()
        {
            // The configured types that the metadata knows, in the configured order, without the blocked ones.
            var configuredObjectTypeNames = _session.Settings?.SmartSearch?.ObjectTypes ?? Enumerable.Empty<ObjectTypeName>();
            // Intersect keeps the configured order and drops duplicates. If settings or
            // SmartSearch are null, the sequence is empty and no type is searchable.
            return configuredObjectTypeNames.Intersect(_objectTypeDefinitionRepository.ObjectTypeNames).Except(_blacklistedObjectTypeNames);
        }

        public IEnumerable<ObjectTypeName> SearchableObjectTypeNames => Parameters.ObjectTypeNames;

        public bool TrySplitFilterFromSearchTerm(string enteredSearchTerm, out ObjectTypeName objectTypeName, out string searchTerm)
        {
            SplitSearchTermAndFilter(enteredSearchTerm, out searchTerm, out objectTypeName);
            // The search term is set either way; the method returns true only when a filter type
            // was resolved.
            return objectTypeName != null;
        }

        public async Task<SmartSearchResult> ExecuteSearch(string rawSearchTerm, int pageIndex, int pageSize, CancellationToken cancellationToken)
        {
            SplitSearchTermAndFilter(rawSearchTerm, out string searchTerm, out ObjectTypeName filter);
            // A null filter list means no filter, so CalculateObjectTypeNames searches every
            // available type.
            var filterList = filter != null ? filter.Yield() : null;

            return await ExecuteSearch(searchTerm, pageIndex, pageSize, filterList, cancellationToken).ConfigureAwait(false);
        }

        public async Task<SmartSearchResult> ExecuteSearch(string searchTerm, int pageIndex, int pageSize, IEnumerable<ObjectTypeName> filter, CancellationToken cancellationToken)
        {
            //  validate search term (but allow search term which as length n characters but consists of fewer distinct characters)
            if (!IsSearchTermValid(searchTerm))
            {
                // For example, "a" and "   " throw here instead of reaching the backend. So does
                // "acc " once "acc" resolves to a type, because the remaining term is empty.
                throw new ArgumentException($"The following search term is not valid: \"{searchTerm}\"");
            }

            IEnumerable<ObjectTypeName> definitiveFilter = CalculateObjectTypeNames(filter);

            var result = await _backend.SmartSearch(searchTerm, definitiveFilter, pageIndex, pageSize, cancellationToken).ConfigureAwait(false);

            return result;
        }

        private void SplitSearchTermAndFilter(string rawSearchTerm, out string searchTerm, out ObjectTypeName filter)
        {
            rawSearchTerm = rawSearchTerm ?? string.Empty;
            var match = _filteredSearchRegex.Match(rawSearchTerm);

            if (match.Success)
            {
                var filterParam = match.Groups["filter"].Value;
                var searchTermPart = match.Groups["searchTerm"].Value;
                // An unresolved first word falls through, so "foo bar" with an unknown "foo" is
                // searched as "foo bar".
                if (TryGetObjectTypeFromParameter(filterParam, out filter))
                {
                    searchTerm = searchTermPart.Trim();
                    return;
                }
            }

            searchTerm = rawSearchTerm.Trim();
            // This also clears any type that TryGetObjectTypeFromParameter set before it returned
            // false.
            filter = null;
        }
        
        private bool IsSearchTermValid(string searchTerm)
        {
            return !(string.IsNullOrWhiteSpace(searchTerm) || searchTerm.Length < MINIMUM_SEARCH_LENGTH);
        }

        private bool TryGetObjectTypeFromParameter(string searchParamCandidate, out ObjectTypeName objectTypeName)
        {
            bool parameterWasResolved = _smartSearchTypeParameterResolver.TryResolveTypeParameter(searchParamCandidate, out objectTypeName);
            if (!parameterWasResolved)
            {
                return false;
            }

            // A resolved type still counts only if it is in the available set; otherwise false is
            // returned and the caller searches unfiltered.
            return objectTypeName != null && Parameters.ObjectTypeIsAvailable(objectTypeName);
        }

        private IEnumerable<ObjectTypeName> CalculateObjectTypeNames(IEnumerable<ObjectTypeName> filter)
        {
            // The result follows the order of the searchable types. A filter containing only
            // unavailable types yields an empty type list.
            if (filter != null)
            {
                //  note: perform an intersection so a filter can be specified for a value that is not available
                return SearchableObjectTypeNames.Intersect(filter);
            }

            return SearchableObjectTypeNames;
        }

        internal class SmartSearcherParameters
        {
            internal ObjectTypeName[] ObjectTypeNames { get; }

            private readonly HashSet<ObjectTypeName> _objectTypeNameSet;

            public SmartSearcherParameters(IEnumerable<ObjectTypeName> objectTypeNames)
            {
                ObjectTypeNames = objectTypeNames.ToArray();
                // The array keeps the configured order for enumeration, and the set answers
                // ObjectTypeIsAvailable lookups.
                _objectTypeNameSet = new HashSet<ObjectTypeName>(ObjectTypeNames);
            }

            public bool ObjectTypeIsAvailable(ObjectTypeName objectTypeName)
            {
                return _objectTypeNameSet.Contains(objectTypeName);
            }
        }
    }
}
