/*
 * Runs smart searches against the backend and parses an optional leading object-type word out of
 * the typed text. The searchable types are computed lazily through the session-aware cache
 * manager. They are the session's configured smart-search types that are also available
 * definitions, minus a fixed blacklist. A leading word counts as a filter only when the type
 * parameter resolver maps it to a type in that set; otherwise the whole trimmed text is the term.
 * Each search validates its term, then queries either the single filter type or every searchable
 * type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using LorleRix.Backend.Interface;
using LorleRix.DomainEntity;
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.DSL.Model;

namespace DorvaLin.Core.DSL.ViewModel.Widget.SmartSearch
{
    public class SmartSearcher : ISmartSearcher
    {
        /// <summary>
        /// Matches optional leading whitespace, one word, at least one whitespace character, then
        /// the rest of the line. For "  abc  def " the groups are "abc" and "def " (trimmed later).
        /// A lone word with nothing after it does not match, so "abc" on its own is treated as a
        /// plain term.
        /// </summary>
        private readonly Regex _filteredSearchRegex = new Regex(@"^\s*(?<filter>\w+)\s+(?<searchTerm>.*)");

        /// <summary>
        /// Checked in IsSearchTermValid, so one-character terms are rejected.
        /// </summary>
        const int MINIMUM_SEARCH_LENGTH = 2;

        private readonly IBackend _backend;
        private readonly ISmartSearchTypeParameterResolver _smartSearchTypeParameterResolver;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly ISession _session;

        /// <summary>
        /// Built by CreateParameters on first access, and every read of Parameters goes through it.
        /// </summary>
        private readonly SessionAwareLazy<SmartSearcherParameters> _parametersLazy;
        private SmartSearcherParameters Parameters => _parametersLazy.Value;

        public IEnumerable<ObjectTypeName> SearchableObjectTypeNames => Parameters.ObjectTypeNames;

        /// <summary>
        /// Removed from the searchable set even when it is configured and has a definition.
        /// </summary>
        private static readonly ObjectTypeName[] _blacklistedObjectTypeNames = { ObjectTypeNames.OpportunityPosition };

        public SmartSearcher(
            IBackend backend,
            ISmartSearchTypeParameterResolver smartSearchTypeParameterResolver,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            ISession session,
            ISessionAwareCacheManager sessionAwareCacheManager)
        {
            _backend = backend;
            _smartSearchTypeParameterResolver = smartSearchTypeParameterResolver;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _session = session;

            _parametersLazy = new SessionAwareLazy<SmartSearcherParameters>(sessionAwareCacheManager, CreateParameters);
        }

        private SmartSearcherParameters CreateParameters() => new SmartSearcherParameters(CalculateAvailableObjectTypeNames().ToArray());

        private IEnumerable<ObjectTypeName> CalculateAvailableObjectTypeNames()
        {
            // Missing settings or a missing smart-search section give an empty configuration, so
            // no type is searchable and no filter word can resolve.
            var configuredObjectTypeNames = _session.Settings?.SmartSearch?.ObjectTypes ?? Enumerable.Empty<ObjectTypeName>();
            var availableObjectTypeNames = _objectTypeDefinitionRepository.AvailableObjectTypeNames;
            // Intersect and Except keep the configured order and drop duplicates. A type survives
            // only if it is configured, has a definition and is not blacklisted.
            return configuredObjectTypeNames.Intersect(availableObjectTypeNames).Except(_blacklistedObjectTypeNames);
        }

        /// <summary>
        /// Returns true only when a leading word resolved to a searchable type. In every case
        /// searchTerm receives the trimmed remaining text.
        /// </summary>
        public bool TrySplitFilterFromSearchTerm(string enteredSearchTerm, out ObjectTypeName objectTypeName, out string searchTerm)
        {
            SplitSearchTermAndFilter(enteredSearchTerm, out searchTerm, out objectTypeName);
            return (objectTypeName != null);
        }

        public Task<SmartSearchResult> ExecuteSearch(string rawSearchTerm, int pageIndex, int pageSize, CancellationToken cancellationToken)
        {
            string searchTerm;
            ObjectTypeName filter;
            SplitSearchTermAndFilter(rawSearchTerm, out searchTerm, out filter);

            return ExecuteSearch(searchTerm, pageIndex, pageSize, filter, cancellationToken);
        }

        /// <summary>
        /// The filter is used as given, without checking the searchable set; only text parsed by
        /// SplitSearchTermAndFilter goes through that check. An invalid term throws
        /// ArgumentException before any backend call.
        /// </summary>
        public async Task<SmartSearchResult> ExecuteSearch(string searchTerm, int pageIndex, int pageSize, ObjectTypeName filter, CancellationToken cancellationToken)
        {
            if (!IsSearchTermValid(searchTerm))
            {
                throw new ArgumentException($"The following search term is not valid: \"{searchTerm}\"");
            }

            var objectTypeNames = CalculateObjectTypeNames(filter);
            return await _backend.SmartSearch(searchTerm, objectTypeNames, pageIndex, pageSize, cancellationToken);
        }

        private void SplitSearchTermAndFilter(string rawSearchTerm, out string searchTerm, out ObjectTypeName filter)
        {
            // Null is treated as empty text, which cannot match the regex and so yields an empty
            // term and a null filter.
            rawSearchTerm = rawSearchTerm ?? string.Empty;

            var match = _filteredSearchRegex.Match(rawSearchTerm);
            if (match.Success)
            {
                var filterCandidate = match.Groups["filter"].Value;

                // An unresolved word falls through to the plain-term path, so "unknown smith"
                // keeps the whole text as the term.
                if (TryGetObjectTypeFromParameter(filterCandidate, out filter))
                {
                    // "abc " with only trailing whitespace still matches and leaves an empty term,
                    // which ExecuteSearch would reject.
                    searchTerm = match.Groups["searchTerm"].Value.Trim();
                    return;
                }
            }

            searchTerm = rawSearchTerm.Trim();
            filter = null;
        }

        /// <summary>
        /// Length is counted on the string as passed, so " a" passes here even though its trimmed
        /// form has one character. Terms coming from SplitSearchTermAndFilter are already trimmed.
        /// </summary>
        private bool IsSearchTermValid(string searchTerm) =>
            !string.IsNullOrWhiteSpace(searchTerm) && searchTerm.Length >= MINIMUM_SEARCH_LENGTH;


        /// <summary>
        /// All three checks must hold: the resolver succeeds, the result is non-null, and the type
        /// is in the cached searchable set.
        /// </summary>
        private bool TryGetObjectTypeFromParameter(string searchParamCandidate, out ObjectTypeName objectTypeName) =>
            _smartSearchTypeParameterResolver.TryResolveTypeParameter(searchParamCandidate, out objectTypeName) &&
                (objectTypeName != null) && 
                (Parameters.ObjectTypeIsAvailable(objectTypeName));

        /// <summary>
        /// A null or whitespace filter searches every searchable type; any other filter limits the
        /// backend call to that one type.
        /// </summary>
        private IEnumerable<ObjectTypeName> CalculateObjectTypeNames(ObjectTypeName filter) =>
            string.IsNullOrWhiteSpace((string)filter) ?
                SearchableObjectTypeNames :
                (IEnumerable<ObjectTypeName>)new[] { filter };

        /// <summary>
        /// Keeps the type list in order for enumeration, plus a hash set for fast membership checks
        /// in ObjectTypeIsAvailable.
        /// </summary>
        internal class SmartSearcherParameters
        {
            private readonly HashSet<ObjectTypeName> _objectTypeNameSet;

            internal ObjectTypeName[] ObjectTypeNames { get; }

            public SmartSearcherParameters(IEnumerable<ObjectTypeName> objectTypeNames)
            {
                ObjectTypeNames = objectTypeNames.ToArray();
                _objectTypeNameSet = new HashSet<ObjectTypeName>(ObjectTypeNames);
            }

            public bool ObjectTypeIsAvailable(ObjectTypeName objectTypeName) =>
                _objectTypeNameSet.Contains(objectTypeName);
        }
    }
}
