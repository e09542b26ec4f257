/*
 * Creates context items from their definitions, choosing the concrete class by the definition's
 * runtime type and handing it the injected services it needs. CreateContextItem builds the item
 * and then calls Initialize with the same definition, while an unknown definition type gives null
 * and nothing is initialized. The remaining helpers build a definition from a data object, view
 * object or object type, create the item, and then run an extra setup step on it that must come
 * after Initialize. CreateViewContentMassDataContextItem and CreateCustomMassDataContextItem
 * construct their items directly instead of going through the definition switch.
 */
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Interface;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Context;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using static DorvaLin.Core.DSL.ViewModel.Context.Item.AggregationContextItem;
using DorvaLin.Core.DSL.ViewModel.Data.Hierarchy;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Formatting;
using DorvaLin.Core.Framework.Data.Formatting.Date;
using DorvaLin.Core.Storage.Common.Backend;
using LorleRix.Backend;
using LorleRix.Backend.Server.Feature;

namespace DorvaLin.Core.DSL.ViewModel.Context
{
    public class ContextItemFactory : IContextItemFactory
    {
        /// <summary>
        /// The factory does not use these services itself; each is only passed on to the
        /// constructors of the context items that need it.
        /// </summary>
        private readonly IBackend _backend;
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IFieldResolverService _fieldResolverService;
        private readonly IDataObjectRepository _dataObjectRepository;
        private readonly IDateFormatter _dateFormatter;
        private readonly ICrossDispatcher _crossDispatcher;
        private readonly ISession _session;
        private readonly IServerFeatureSet _serverFeatureSet;
        private readonly IFeatureSet _featureSet;
        private readonly IApplicationStates _applicationStates;
        private readonly ISpecialHierarchyProvider _specialHierarchyProvider;
        private readonly ILocalBackend _localBackend;
        private readonly IValueFormatterService _valueFormatterService;

        public ContextItemFactory(IBackend backend, ICoreDataObjectFactory coreDataObjectFactory,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IFieldResolverService fieldResolverService,
            IDataObjectRepository dataObjectRepository, IDateFormatter dateFormatter, ICrossDispatcher crossDispatcher,
            ISession session, IServerFeatureSet serverFeatureSet, IFeatureSet featureSet,
            IApplicationStates applicationStates, ISpecialHierarchyProvider specialHierarchyProvider,
            ILocalBackend localBackend, IValueFormatterService valueFormatterService)
        {
            _backend = backend;
            _coreDataObjectFactory = coreDataObjectFactory;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _fieldResolverService = fieldResolverService;
            _dataObjectRepository = dataObjectRepository;
            _dateFormatter = dateFormatter;
            _crossDispatcher = crossDispatcher;
            _session = session;
            _serverFeatureSet = serverFeatureSet;
            _featureSet = featureSet;
            _applicationStates = applicationStates;
            _specialHierarchyProvider = specialHierarchyProvider;
            _localBackend = localBackend;
            _valueFormatterService = valueFormatterService;
        }

        public IContextItem CreateContextItem(ContextItemDefinition contextItemDefinition,
            IContextItem importSourceContextItem = null)
        {
            // Construction and initialization are split so that each item is initialized with the
            // same definition that selected its class, and the null-conditional skips Initialize
            // for definition types that have no matching case.
            var contextItem = ConstructContextItem(contextItemDefinition);
            contextItem?.Initialize(contextItemDefinition);
            return contextItem;
        }

        public TContextItem CreateContextItem<TContextItem>(ContextItemDefinition contextItemDefinition,
            IContextItem importSourceContextItem = null) where TContextItem : class, IContextItem
        {
            // Returns null both when no item matches the definition and when the created item is
            // not a TContextItem, so callers that dereference the result need the definition and
            // the type argument to agree.
            return CreateContextItem(contextItemDefinition, importSourceContextItem) as TContextItem;
        }

        private ContextItem ConstructContextItem(ContextItemDefinition contextItemDefinition)
        {
            switch (contextItemDefinition)
            {
                // An aggregation is grouped when it has a group-by field name or any Groups value
                // at all, even an empty collection; for example, GroupByFieldName null and Groups
                // null give an ungrouped item. The cast on the ungrouped branch gives both
                // branches of the conditional the common ContextItem type.
                case AggregationContextItemDefinition aggregationContextItemDefinition:
                    return
                        !string.IsNullOrEmpty(aggregationContextItemDefinition.GroupByFieldName)
                        || aggregationContextItemDefinition.Groups != null
                            ? new GroupedAggregationContextItem(_dataObjectRepository)
                            : (ContextItem) new UngroupedAggregationContextItem(_dataObjectRepository);
                case DataObjectContextItemDefinition _:
                    return new DataObjectContextItem(_dataObjectRepository, _coreDataObjectFactory);
                case DataObjectMassDataContextItemDefinition _:
                    return new DataObjectMassDataContextItem(_backend, _coreDataObjectFactory,
                        _objectTypeDefinitionRepository, _fieldResolverService, _dataObjectRepository,
                        _valueFormatterService, _serverFeatureSet);
                case DependentDataObjectsContextItemDefinition _:
                    return new DependentDataObjectsContextItem(_objectTypeDefinitionRepository);
                case DependentParentDataObjectContextItemDefinition _:
                    return new DependentParentDataObjectContextItem();
                case DossierMassDataContextItemDefinition _:
                    return new DossierMassDataContextItem(_backend, _coreDataObjectFactory, _dataObjectRepository,
                        _dateFormatter, _crossDispatcher, _session, _objectTypeDefinitionRepository,
                        _serverFeatureSet, _featureSet, _applicationStates);
                case LastUsedMassDataContextItemDefinition _:
                    return new LastUsedMassDataContextItem(_backend, _coreDataObjectFactory,
                        _objectTypeDefinitionRepository, _fieldResolverService, _dataObjectRepository);
                case LinkedDataObjectContextItemDefinition _:
                    return new LinkedDataObjectContextItem(_objectTypeDefinitionRepository);
                case LinkMassDataContextItemDefinition _:
                    return new LinkMassDataContextItem(_backend, _coreDataObjectFactory,
                        _objectTypeDefinitionRepository, _fieldResolverService, _dataObjectRepository,
                        _valueFormatterService, _serverFeatureSet);
                case ParentDataObjectContextItemDefinition _:
                    return new ParentDataObjectContextItem(_dataObjectRepository, _specialHierarchyProvider);
                case SuggestedRecordsMassDataContextItemDefinition _:
                    return new SuggestedRecordsMassDataContextItem(_backend, _coreDataObjectFactory,
                        _dataObjectRepository);
                case ViewObjectContextItemDefinition _:
                    return new ViewObjectContextItem();
                // Unrecognised definition types, and a null definition, give null rather than an
                // exception.
                default:
                    return null;
            }
        }

        public IDataObjectContextItem CreateDataObjectContextItem(ICoreDataObject coreDataObject)
        {
            // The definition takes the object's type, and the item is filled from the object
            // itself only after Initialize; coreDataObject must not be null because ObjectType is
            // read from it here.
            var definition = new DataObjectContextItemDefinition(coreDataObject.ObjectType);
            var contextItem = CreateContextItem<DataObjectContextItem>(definition);
            contextItem.InitializeFromDataObject(coreDataObject);
            return contextItem;
        }

        public IMassDataContextItem CreateDossierMassDataContextItem(ICoreDataObject coreDataObject)
        {
            var definition = new DossierMassDataContextItemDefinition();
            var contextItem = CreateContextItem<DossierMassDataContextItem>(definition);
            // A default dossier definition is used, and the dossier source is set as a reference
            // to the given object after Initialize.
            contextItem.InitializeDataObjectSource(new CoreDataObjectReference(coreDataObject));
            return contextItem;
        }

        public IMassDataContextItem CreateViewContentMassDataContextItem(ICoreViewObject coreViewObject)
        {
            // Summary is taken from the view's object type definition when there is one, and is
            // otherwise left null.
            var definition = new DataObjectMassDataContextItemDefinition(coreViewObject.ObjectType)
            {
                Summary = coreViewObject.ObjectTypeDefinition?.Summary
            };
            // Constructed directly, because passing this definition through ConstructContextItem
            // would yield a DataObjectMassDataContextItem instead of the view-content item that
            // also takes the local backend.
            var contextItem = new ViewContentMassDataContextItem(_backend, _coreDataObjectFactory,
                _objectTypeDefinitionRepository, _fieldResolverService, _dataObjectRepository, _valueFormatterService,
                _localBackend, _serverFeatureSet);
            contextItem.Initialize(definition);
            // The source view is set after Initialize, so Initialize runs without it.
            contextItem.SetSourceView(coreViewObject);
            return contextItem;
        }

        public ICustomMassDataContextItem CreateCustomMassDataContextItem(ObjectType objectType, string caption = null,
            SummaryDefinition summary = null, ContextItemTableDefinition tableDefinition = null)
        {
            // Also built directly, because its definition type would otherwise produce a
            // DataObjectMassDataContextItem from the switch.
            var customMassDataContextItem = new CustomMassDataContextItem(_backend, _coreDataObjectFactory,
                _objectTypeDefinitionRepository, _fieldResolverService, _dataObjectRepository);
            var definition = new DataObjectMassDataContextItemDefinition(objectType)
            {
                Summary = summary,
                Table = tableDefinition
            };
            customMassDataContextItem.Initialize(definition);
            // The caption is applied after Initialize so it replaces anything Initialize set,
            // while a null or empty caption leaves the item's caption as it is.
            if (!string.IsNullOrEmpty(caption))
            {
                customMassDataContextItem.Caption = caption;
            }
            return customMassDataContextItem;
        }
    }
}
