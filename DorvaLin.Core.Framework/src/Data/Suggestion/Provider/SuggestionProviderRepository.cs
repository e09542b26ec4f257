using System.Collections.Generic;
using System.Linq;
using VelreRa.Collection;
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Common.Pluggable.AppConstruct;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.Framework.Data.Suggestion.Provider
{
    /// <summary>
    /// The suggestion providers of the app constructs: the attributed provider types and the
    /// providers of the attributed collection factories, keyed by object type and field. Some
    /// providers read the session's settings, so the set is built again for each session.
    /// </summary>
    public class SuggestionProviderRepository : ISuggestionProviderRepository
    {
        private readonly IAppConstructTypeResolver _appConstructTypeResolver;
        private readonly IAppConstructFactory _appConstructFactory;
        private readonly SessionAwareLazy<TwoLevelKeyDictionary<ObjectTypeName, FieldName, ISuggestionProvider>> _suggestionProviders;

        public SuggestionProviderRepository(IAppConstructTypeResolver appConstructTypeResolver, IAppConstructFactory appConstructFactory,
            ISessionAwareCacheManager sessionAwareCacheManager)
        {
            _appConstructTypeResolver = appConstructTypeResolver;
            _appConstructFactory = appConstructFactory;
            _suggestionProviders = new SessionAwareLazy<TwoLevelKeyDictionary<ObjectTypeName, FieldName, ISuggestionProvider>>(
                sessionAwareCacheManager, CreateSuggestionProviders);
        }

        /// <summary>
        /// True for a field with a provider and for a field with a suggestion script, which the data
        /// object wraps into a scripted provider.
        /// </summary>
        public bool HasSuggestionProvider(ObjectTypeName objectTypeName, IFieldDefinition fieldDefinition)
        {
            return GetSuggestionProvider(objectTypeName, fieldDefinition) != null || fieldDefinition.SuggestionScript != null;
        }

        public ISuggestionProvider GetSuggestionProvider(ObjectTypeName objectTypeName, IFieldDefinition fieldDefinition)
        {
            return _suggestionProviders.Value.TryGetValue(objectTypeName, fieldDefinition.FieldName, out var suggestionProvider)
                ? suggestionProvider
                : null;
        }

        private TwoLevelKeyDictionary<ObjectTypeName, FieldName, ISuggestionProvider> CreateSuggestionProviders()
        {
            var suggestionProviders = new TwoLevelKeyDictionary<ObjectTypeName, FieldName, ISuggestionProvider>();

            var attributedProviders = _appConstructTypeResolver.GetAppConstructTypes<SuggestionProviderAttribute>()
                .Select(type => _appConstructFactory.Create<ISuggestionProvider>(type));
            var factoryProviders = _appConstructTypeResolver.GetAppConstructTypes<SuggestionProviderCollectionFactoryAttribute>()
                .Select(type => _appConstructFactory.Create<ISuggestionProviderCollectionFactory>(type))
                .SelectMany(factory => factory.Create());

            // A later provider for the same field replaces an earlier one.
            foreach (var suggestionProvider in attributedProviders.Concat(factoryProviders))
            {
                suggestionProviders.Set(suggestionProvider.ObjectTypeName, suggestionProvider.FieldName, suggestionProvider);
            }

            return suggestionProviders;
        }
    }
}
