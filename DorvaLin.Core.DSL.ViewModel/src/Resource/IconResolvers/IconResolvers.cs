/*
 * Hands out one resolver per icon type, creating it on first request and keeping it in a
 * session-aware cache. The duotone feature flag is read only when a resolver is created, so the
 * classic or duotone variant chosen then stays in use for as long as the cached entry does. A data
 * object resolver is built around the object type resolver taken from the same cache, so both use
 * one shared instance.
 */
using VelreRa.Caching;
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.Framework.Common.Resources.Icons;

namespace DorvaLin.Core.DSL.ViewModel.Resource.IconResolvers {
    public class IconResolvers : IIconResolvers {
        private readonly IFeatureSet _featureSet;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        /// <summary>
        /// Holds at most one resolver per icon type, and its lifetime is governed by the
        /// session-aware cache manager passed in.
        /// </summary>
        private readonly SessionAwareKeyValueCache<CrossIconType, IconResolver> _iconResolverCache;

        public IconResolvers(IFeatureSet featureSet, IObjectTypeDefinitionRepository objectTypeDefinitionRepository, ISessionAwareCacheManager sessionAwareCacheManager) {
            _featureSet = featureSet;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;

            _iconResolverCache = new SessionAwareKeyValueCache<CrossIconType, IconResolver>(sessionAwareCacheManager);
        }

        public IIconResolver GetIconResolver(CrossIconType iconType) => GetIconResolverType(iconType);

        /// <summary>
        /// Checks the cache, creates the resolver, then stores it. For DataObject, the nested call
        /// for ObjectType fills that entry first, before the DataObject entry is stored.
        /// </summary>
        private IconResolver GetIconResolverType(CrossIconType iconType) {
            if (!_iconResolverCache.TryGetValue(iconType, out var result)) {
                result = CreateIconResolver(iconType);
                _iconResolverCache[iconType] = result;
            }

            return result;
        }

        private IconResolver CreateIconResolver(CrossIconType iconType) {
            // Field icons use the same resolver in both branches. Any type without its own case
            // gets the unknown resolver of the matching style.
            if (_featureSet.DuotoneIcons.IsAvailable)
                switch (iconType) {
                    case CrossIconType.DataObject: return new DataObjectIconResolver(GetIconResolverType(CrossIconType.ObjectType));
                    case CrossIconType.ObjectType: return new ObjectTypeIconResolver.ObjectTypeDuotoneIconResolver(_objectTypeDefinitionRepository);
                    case CrossIconType.File: return new FileIconResolver.FileDuotoneIconResolver();
                    case CrossIconType.View: return new ViewIconResolver.ViewDuotoneIconResolver(_objectTypeDefinitionRepository);
                    case CrossIconType.Field: return new FieldIconResolver();
                    default: return new UnknownIconResolver.UnknownDuotoneIconResolver();
                }
            else
                switch (iconType) {
                    case CrossIconType.DataObject: return new DataObjectIconResolver(GetIconResolverType(CrossIconType.ObjectType));
                    case CrossIconType.ObjectType: return new ObjectTypeIconResolver.ObjectTypeClassicIconResolver(_objectTypeDefinitionRepository);
                    case CrossIconType.File: return new FileIconResolver.FileClassicIconResolver();
                    case CrossIconType.View: return new ViewIconResolver.ViewClassicIconResolver(_objectTypeDefinitionRepository);
                    case CrossIconType.Field: return new FieldIconResolver();
                    default: return new UnknownIconResolver.UnknownClassicIconResolver();
                }
        }
    }
}
