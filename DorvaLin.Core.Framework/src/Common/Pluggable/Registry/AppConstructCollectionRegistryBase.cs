/*
 * Fills a registry collection with one instance of each type the resolver reports for
 * TAppConstructAttribute, building every instance through the factory. Types whose creation fails
 * with AppConstructCreationException are dropped, as are null results, so the collection holds
 * only instances that were created successfully.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Framework.Common.Pluggable.AppConstruct;

namespace DorvaLin.Core.Framework.Common.Pluggable.Registry
{
    public abstract class AppConstructCollectionRegistryBase<TAppConstruct, TAppConstructAttribute> : CollectionRegistryBase<TAppConstruct>
        where TAppConstruct : class
        where TAppConstructAttribute : AppConstructAttribute
    {
        private readonly IAppConstructTypeResolver _appConstructTypeResolver;
        private readonly IAppConstructFactory _appConstructFactory;

        protected AppConstructCollectionRegistryBase(
            IAppConstructTypeResolver appConstructTypeResolver,
            IAppConstructFactory appConstructFactory)
        {
            _appConstructTypeResolver = appConstructTypeResolver;
            _appConstructFactory = appConstructFactory;
        }

        /// <summary>
        /// Sealed so the items always come from resolver and factory; the LINQ chain runs only when
        /// CollectionRegistryBase enumerates it during initialization.
        /// </summary>
        protected sealed override IEnumerable<TAppConstruct> CreateItems()
        {
            return _appConstructTypeResolver.GetAppConstructTypes<TAppConstructAttribute>()
                .Select(CreateAppConstruct)
                .Where(appConstruct => appConstruct != null);
        }

        private TAppConstruct CreateAppConstruct(Type appConstructType)
        {
            try
            {
                // Only AppConstructCreationException is caught here; any other exception
                // propagates out of the registry's initialization.
                return _appConstructFactory.Create<TAppConstruct>(appConstructType);
            }
            catch (AppConstructCreationException)
            {
                // Should not fail but we do allow failing in any case (fail-safety):
                return null;
            }
        }
    }
}
