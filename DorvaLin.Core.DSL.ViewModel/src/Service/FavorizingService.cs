/*
 * Decides whether an object type may be marked as a favourite. The set of allowed types is built
 * lazily on the first query from the transitions reachable through the search-form intent. From
 * each form it takes the object type of the primary mass-data item and keeps only types that the
 * sync configuration supports for data objects. The set is stored under one key in a session-aware
 * cache and rebuilt whenever that key is missing. View favourites also require the configuration's
 * view support.
 */
using System.Collections.Generic;
using System.Linq;
using VelreRa.Caching;
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Resource;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Storage.OpenSync;
using LorleRix.DomainEntity;
using DorvaLin.Core.DSL.Model.Context.Item;

namespace DorvaLin.Core.DSL.ViewModel.Service
{
    public sealed class FavorizingService : IFavorizingService
    {
        private const string TYPENAMES_CACHE_KEY = "offlineTypeNames";
        /// <summary>
        /// Static, so every instance queries the same intent.
        /// </summary>
        private static readonly IntentProperty _searchFormIntent = new IntentProperty("smartdesign.base.ShowSearch");
        private readonly ITransitionResolverService _transitionResolverService;
        private readonly FavorizingServiceCache _favorizingServiceCache;
        private readonly IOpenSyncConfiguration _openSyncConfiguration;

        public FavorizingService(
            ITransitionResolverService transitionResolverService,
            FavorizingServiceCache favorizingServiceCache,
            IOpenSyncConfiguration openSyncConfiguration)
        {
            _transitionResolverService = transitionResolverService;
            _favorizingServiceCache = favorizingServiceCache;
            _openSyncConfiguration = openSyncConfiguration;
        }

        public bool CanFavorizeDataObject(ObjectTypeName objectTypeName)
        {
            // The set is built before the argument is checked, so even a null or empty type name
            // triggers the first initialization.
            if (!_favorizingServiceCache.ContainsKey(TYPENAMES_CACHE_KEY))
            {
                InitializeSupportedTypes();
            }

            if (string.IsNullOrEmpty(objectTypeName))
                return false;

            return _favorizingServiceCache[TYPENAMES_CACHE_KEY].Contains(objectTypeName);
        }

        public bool CanFavorizeViewObject(ObjectTypeName objectTypeName)
        {
            // The view-support check runs first, and because of short-circuiting the data check,
            // with its lazy cache build, runs only for view-supported types.
            return _openSyncConfiguration.IsSupportedObjectTypeNameForViews(objectTypeName) && CanFavorizeDataObject(objectTypeName);
        }

        private void InitializeSupportedTypes()
        {
            // A form without a primary mass-data item yields a null name, and the emptiness test
            // removes it along with types not supported for data objects.
            var typeNames = GetAllSearchFormTransitions()
                .Select(GetObjectTypeNameFromTransition)
                .Where(objectTypeName => !string.IsNullOrEmpty(objectTypeName) && _openSyncConfiguration.IsSupportedObjectTypeNameForDataObjects(objectTypeName));
            // The HashSet collapses a type reached by several search transitions into one entry
            // and replaces any earlier set under the key.
            _favorizingServiceCache[TYPENAMES_CACHE_KEY] = new HashSet<ObjectTypeName>(typeNames);
        }

        private IEnumerable<Transition> GetAllSearchFormTransitions()
        {
            return _transitionResolverService.GetAllTransitionsForIntent(_searchFormIntent);
        }

        private ObjectTypeName GetObjectTypeNameFromTransition(Transition transition)
        {
            // The null-conditional operators turn a missing primary item or a missing object type
            // into a null name instead of an exception.
            return transition.FormDefinition.Context.GetPrimaryItemOfType<DataObjectMassDataContextItemDefinition>()?.ObjectType?.Name;
        }

        /// <summary>
        /// Named subclass of the session-aware key/value cache, which the service receives through
        /// its constructor.
        /// </summary>
        public class FavorizingServiceCache : SessionAwareKeyValueCache<string, HashSet<ObjectTypeName>>
        {
            public FavorizingServiceCache(ISessionAwareCacheManager sessionAwareCacheManager) : base(sessionAwareCacheManager)
            {
            }
        }
    }
}
