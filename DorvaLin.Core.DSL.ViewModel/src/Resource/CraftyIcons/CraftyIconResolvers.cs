/*
 * Hands out one resolver per icon type, creating it on the first request and keeping it in a
 * session-aware cache built from the injected cache manager. Command, Link and Field always get
 * the same resolver classes. For every other type, CreateIconResolver picks a duotone, flat, paper
 * or classic variant from the feature set. Feature flags are read only when a resolver is created,
 * so a cached resolver keeps its variant while it stays cached.
 */
#nullable enable

using VelreRa.Caching;
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Resources;

namespace DorvaLin.Core.DSL.ViewModel.Resource.CraftyIcons
{
    public class CraftyIconResolvers : ICraftyIconResolvers
    {
        private readonly IFeatureSet _featureSet;

        private readonly IInAppDefinitionRepository _inAppDefinitionRepository;

        /// <summary>
        /// Holds at most one resolver per icon type.
        /// </summary>
        private readonly SessionAwareKeyValueCache<CrossCraftyIconType, CraftyIconResolver>
            _iconResolverCache;

        public CraftyIconResolvers(
            IFeatureSet featureSet,
            IInAppDefinitionRepository inAppDefinitionRepository,
            ISessionAwareCacheManager sessionAwareCacheManager)
        {
            _featureSet = featureSet;
            _inAppDefinitionRepository = inAppDefinitionRepository;
            _iconResolverCache =
                new SessionAwareKeyValueCache<CrossCraftyIconType, CraftyIconResolver>(
                    sessionAwareCacheManager);
        }

        public ICraftyIconResolver GetIconResolver(CrossCraftyIconType iconType)
        {
            return GetIconResolverType(iconType);
        }

        private CraftyIconResolver GetIconResolverType(CrossCraftyIconType iconType)
        {
            // On a miss the new resolver is stored before returning, so later calls for the same
            // type reuse it.
            if (!_iconResolverCache.TryGetValue(iconType, out var resolver))
            {
                resolver = CreateIconResolver(iconType);
                _iconResolverCache[iconType] = resolver;
            }

            return resolver;
        }

        /// <summary>
        /// DuotoneIcons is checked before FlatAppIcons. With both available, an InApp icon gets the
        /// duotone resolver and the flat one is never chosen.
        /// </summary>
        private CraftyIconResolver CreateIconResolver(CrossCraftyIconType iconType)
        {
            switch (iconType)
            {
                // These three cases ignore the feature set.
                case CrossCraftyIconType.Command:
                    return new CraftyCommandIconResolver();
                case CrossCraftyIconType.Link:
                    return new CraftyLinkWithIconResolver();
                case CrossCraftyIconType.Field:
                    return new CraftyFieldIconResolver();
                default:
                    // With duotone icons, any type not named below gets the unknown-icon duotone
                    // resolver.
                    if (_featureSet.DuotoneIcons.IsAvailable)
                        return iconType switch
                        {
                            CrossCraftyIconType.InApp =>
                                new CraftyInAppIconResolver.CraftyInAppDuotoneIconResolver(
                                    _inAppDefinitionRepository),
                            CrossCraftyIconType.Record =>
                                new CraftyRecordIconResolver.CraftyRecordDuotoneIconResolver(),
                            CrossCraftyIconType.File =>
                                new CraftyFileIconResolver.CraftyFileDuotoneIconResolver(),
                            CrossCraftyIconType.View =>
                                new CraftyViewIconResolver.CraftyViewDuotoneIconResolver(),
                            _ =>
                                new CraftyUnknownIconResolver.CraftyUnknownDuotoneIconResolver(),
                        };
                    // Reached only without duotone icons. Switch arms are tried top to bottom, so
                    // FlatAppIcons selects the flat InApp resolver and every other InApp icon gets
                    // the paper one.
                    return iconType switch
                    {
                        CrossCraftyIconType.InApp when _featureSet.FlatAppIcons.IsAvailable =>
                            new CraftyInAppIconResolver.CraftyInAppFlatIconResolver(
                                inAppDefinitionRepository: _inAppDefinitionRepository),
                        CrossCraftyIconType.InApp =>
                            new CraftyInAppIconResolver.CraftyInAppPaperIconResolver(
                                inAppDefinitionRepository: _inAppDefinitionRepository),
                        CrossCraftyIconType.Record =>
                            new CraftyRecordIconResolver.CraftyRecordClassicIconResolver(),
                        CrossCraftyIconType.File =>
                            new CraftyFileIconResolver.CraftyFileClassicIconResolver(),
                        CrossCraftyIconType.View =>
                            new CraftyViewIconResolver.CraftyViewClassicIconResolver(),
                        _ => new CraftyUnknownIconResolver.CraftyUnknownClassicIconResolver(),
                    };
            }
        }
    }
}
