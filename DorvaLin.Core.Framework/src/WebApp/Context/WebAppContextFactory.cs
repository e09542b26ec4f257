/*
 * Creates web app contexts and the wrappers for their context items. Create passes the factory
 * itself to the new context, so every item the context wraps comes back to CreateItem. CreateItem
 * picks a wrapper class by the first interface the context item implements, in the order of the
 * switch, and hands each wrapper the services it needs. An item matching none of the five
 * interfaces yields null.
 */
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.WebApp.Context.Items;
using DorvaLin.Core.Framework.WebApp.Data;
using DorvaLin.Core.Framework.WebApp.Interop.Events;

namespace DorvaLin.Core.Framework.WebApp.Context
{
    internal sealed class WebAppContextFactory : IWebAppContextFactory
    {
        private readonly IWebAppDataFactory _webAppDataFactory;
        private readonly IWebAppInteropEventFactory _webAppInteropEventFactory;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IFieldResolverService _fieldResolverService;
        private readonly IWebAppFieldValueFormatter _webAppFieldValueFormatter;
        private readonly IMainThreadDispatcher _mainThreadDispatcher;

        public WebAppContextFactory(
            IWebAppDataFactory webAppDataFactory,
            IWebAppInteropEventFactory webAppInteropEventFactory,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IFieldResolverService fieldResolverService,
            IWebAppFieldValueFormatter webAppFieldValueFormatter,
            IMainThreadDispatcher mainThreadDispatcher)
        {
            _webAppDataFactory = webAppDataFactory;
            _webAppInteropEventFactory = webAppInteropEventFactory;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _fieldResolverService = fieldResolverService;
            _webAppFieldValueFormatter = webAppFieldValueFormatter;
            _mainThreadDispatcher = mainThreadDispatcher;
        }

        public IWebAppContext Create(IFormViewModel formViewModel)
        {
            // The dispatcher lets the context post its deferred invalidations to the main thread,
            // and the form view model supplies both the context and the event completion it waits
            // for.
            return new WebAppContext(this, _mainThreadDispatcher, formViewModel);
        }

        public IWebAppContextItem CreateItem(string name, IContextItem contextItem)
        {
            // Case order decides the wrapper when an item implements several interfaces; for
            // example, an item that is both IContextItemWithDataObject and
            // IDependentDataObjectsContextItem becomes a WebAppDataObjectContextItem.
            switch (contextItem)
            {
                case IContextItemWithDataObject dataObjectContextItem:
                    // Argument order differs between wrapper constructors: this one takes the
                    // repository first, the mass data wrapper takes the data factory first.
                    return new WebAppDataObjectContextItem(
                        _objectTypeDefinitionRepository,
                        _webAppDataFactory,
                        _webAppInteropEventFactory,
                        name,
                        dataObjectContextItem);
                    
                // Only items with stateless loading match here; an item that matches none of the
                // cases falls through to null.
                case IMassDataContextItemWithStatelessLoading massDataContextItem:
                    return new WebAppMassDataObjectContextItem(
                        _webAppDataFactory,
                        _webAppInteropEventFactory,
                        _objectTypeDefinitionRepository,
                        _fieldResolverService,
                        _webAppFieldValueFormatter,
                        name,
                        massDataContextItem);
                    
                case IDependentDataObjectsContextItem dependentDataObjectsContextItem:
                    return new WebAppDependentDataObjectsContextItem(
                        _objectTypeDefinitionRepository,
                        _webAppDataFactory,
                        _webAppInteropEventFactory,
                        _webAppFieldValueFormatter,
                        name,
                        dependentDataObjectsContextItem);

                // Ungrouped aggregation is tested before grouped, so an item implementing both is
                // wrapped as ungrouped.
                case IContextItemWithUngroupedAggregation ungroupedAggregationContextItem:
                    return new WebAppUngroupedAggregationContextItem(_webAppInteropEventFactory, name, ungroupedAggregationContextItem);

                case IContextItemWithGroupedAggregation groupedAggregationContextItem:
                    return new WebAppGroupedAggregationContextItem(_webAppInteropEventFactory, name, groupedAggregationContextItem);

                default:
                    // The caller caches this null under the item's name.
                    return null;
            }
        }
    }
}
