/*
 * Turns web-app navigation parameters into navigation requests, and builds a search form for
 * picking records of one object type. The public request method dispatches on the concrete
 * parameter type. Each branch resolves an intent id, falling back to a built-in intent where
 * allowed, then loads or wraps the target data into a context item. Both go to the navigation
 * decision service through one shared helper, which translates its InvalidNavigationException into
 * InvalidWebAppNavigationException. The search method needs no registered intent or form: it
 * builds the intent, form, context, header and widget layout in memory and passes them to the same
 * service as a transition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Common;
using DorvaLin.Core.DSL.Model.Context;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Intent;
using DorvaLin.Core.DSL.Model.State;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.Header;
using DorvaLin.Core.DSL.Model.Widget.Definition.Layout;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;
using DorvaLin.Core.DSL.Model.Widget.Definition.SearchField;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Summaries;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Form.Events;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.WebApp.Search;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Query;
using LorleRix.DomainEntity.Query.ComparisonFilter;

namespace DorvaLin.Core.Framework.WebApp.Navigation
{
    /// <summary>
    /// Holds only injected services and constants, with no per-request state between calls.
    /// </summary>
    internal class WebAppNavigationFactory : IWebAppNavigationFactory
    {
        private readonly INavigationDecisionService _navigationDecisionService;
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IDataObjectRepository _dataObjectRepository;
        private readonly IBackend _backend;
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
        private readonly IFieldResolverService _fieldResolverService;
        private readonly IContextItemFactory _contextItemFactory;
        private readonly IIntentDefinitionRepository _intentDefinitionRepository;

        /// <summary>
        /// Widget names that link the search form's parts: the search field targets the results
        /// list by this name, and the recently-used list is hidden by its name.
        /// </summary>
        private const string WIDGET_LIST_SEARCH = "searchResults";
        private const string WIDGET_LIST_RECENTLYUSED = "recentlyUsed";
        /// <summary>
        /// Context item keys; each list widget reads its data through the context item with the
        /// matching key.
        /// </summary>
        private const string CONTEXTITEM_SEARCH = "searchMD";
        private const string CONTEXTITEM_RECENTLYUSED = "recentlyUsedMD";

        public WebAppNavigationFactory(
            INavigationDecisionService navigationDecisionService,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IDataObjectRepository dataObjectRepository,
            IBackend backend, ICoreDataObjectFactory coreDataObjectFactory, IFieldResolverService fieldResolverService,
            IContextItemFactory contextItemFactory, IIntentDefinitionRepository intentDefinitionRepository
        )
        {
            _navigationDecisionService = navigationDecisionService;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _dataObjectRepository = dataObjectRepository;
            _backend = backend;
            _coreDataObjectFactory = coreDataObjectFactory;
            _fieldResolverService = fieldResolverService;
            _contextItemFactory = contextItemFactory;
            _intentDefinitionRepository = intentDefinitionRepository;
        }

        /// <summary>
        /// Picks the branch from the runtime type of the parameters; null or any other subtype
        /// falls through to the default case and throws.
        /// </summary>
        public async Task<NavigationRequest> CreateNavigationRequestAsync(IFormViewModel sourceForm, WebAppNavigationParams navigationParams)
        {
            switch (navigationParams)
            {
                case WebAppSimpleNavigationParams simpleNavigationParams:
                    return CreateSimpleNavigationRequest(sourceForm, simpleNavigationParams);
                case WebAppRecordNavigationParams recordNavigationParams:
                    return await CreateRecordNavigationRequestAsync(sourceForm, recordNavigationParams);
                case WebAppRecordsNavigationParams recordsNavigationParams:
                    return await CreateRecordsNavigationRequestAsync(sourceForm, recordsNavigationParams);
                case WebAppDossierNavigationParams dossierNavigationParams:
                    return await CreateDossierNavigationRequestAsync(sourceForm, dossierNavigationParams);
                default:
                    throw new InvalidWebAppNavigationException("Cannot create a navigation request.");
            }
        }

        /// <summary>
        /// Simple navigation carries no data, so the request gets no context item; an unresolvable
        /// intent id is an error here, not a fallback.
        /// </summary>
        private NavigationRequest CreateSimpleNavigationRequest(IFormViewModel sourceForm, WebAppSimpleNavigationParams simpleNavigationParams)
        {
            if (!TryResolveIntentDefinition(simpleNavigationParams.IntentId, out IntentDefinition intentDefinition))
            {
                throw new InvalidWebAppNavigationException($"No IntentDefinition found for {simpleNavigationParams.IntentId}.");
            }

            return CreateNavigationRequest(
                sourceForm, new IntentProperty(intentDefinition.Id), null,
                simpleNavigationParams.OpenInNewTab
            );
        }

        private async Task<NavigationRequest> CreateRecordNavigationRequestAsync(IFormViewModel sourceForm, WebAppRecordNavigationParams recordNavigationParams)
        {
            // Intent, form mode and the effective new-tab flag are settled before any data is
            // loaded, because the mode decides how the data is loaded.
            var intentProperty = CreateIntentProperty(recordNavigationParams, out bool openInNewTab);

            IContextItem contextItem;
            // Edit mode needs an editable clone of the record; read mode wraps the record as the
            // only entry of an in-memory mass data item.
            if (intentProperty.Mode == FormState.Edit)
            {
                contextItem = await CreateDataObjectContextItemForEditAsync(sourceForm, recordNavigationParams);
            }
            else
            {
                contextItem = await CreateMassDataContextItemWithSingleDataObjectAsync(recordNavigationParams);
            }

            return CreateNavigationRequest(sourceForm, intentProperty, contextItem, openInNewTab);
        }

        /// <summary>
        /// Decision table: no intent id and neither edit nor overlay requested gives the
        /// open-record-with-list intent with the tab flag as passed. No intent id otherwise gives
        /// the open-record intent as an overlay in the requested mode. With an id, a non-edit
        /// intent plus neither flag keeps the intent's own mode. Every other case opens the
        /// resolved intent as an overlay. Every overlay result clears the new-tab flag.
        /// </summary>
        private IntentProperty CreateIntentProperty(WebAppRecordNavigationParams navigationParams, out bool openInNewTab)
        {
            string intentId = navigationParams.IntentId;
            FormState formState = navigationParams.EditMode ? FormState.Edit : FormState.Read;
            openInNewTab = navigationParams.OpenInNewTab;

            if (string.IsNullOrEmpty(intentId))
            {
                if (!navigationParams.EditMode && !navigationParams.InOverlay)
                {
                    return new IntentProperty(intentId: "smartdesign.base.OpenRecordWithList");
                }

                // Overlay results never open in a new tab, whatever the caller asked for.
                openInNewTab = false;
                return new IntentProperty(
                    intentId: "smartdesign.base.OpenRecord", modeOverride: formState, typeOverride: IntentType.Overlay
                );
            }

            // An explicit but unresolvable id throws here, whereas the records and dossier paths
            // fall back to a default intent.
            if (!TryResolveIntentDefinition(intentId, out IntentDefinition intentDefinition))
            {
                throw new InvalidWebAppNavigationException($"The specified navigation intent {intentId} does not exist.");
            }

            if (intentDefinition.Mode != FormState.Edit && !navigationParams.EditMode && !navigationParams.InOverlay)
            {
                return new IntentProperty(intentDefinition.Id, intentDefinition.Mode);
            }

            // An edit intent forces edit mode even for a read request, e.g. EditMode false,
            // InOverlay false and an edit intent skip the early return above and yield an edit
            // overlay with the tab flag off.
            if (intentDefinition.Mode == FormState.Edit)
            {
                formState = FormState.Edit;
            }

            openInNewTab = false;
            return new IntentProperty(intentDefinition.Id, formState, IntentType.Overlay, 0);
        }

        private async Task<NavigationRequest> CreateRecordsNavigationRequestAsync(IFormViewModel sourceForm, WebAppRecordsNavigationParams recordsNavigationParams)
        {
            // A missing or unresolvable id silently falls back to the open-record-with-list
            // intent.
            string intentId = TryResolveIntentDefinition(recordsNavigationParams.IntentId, out IntentDefinition intentDefinition) ?
                intentDefinition.Id : "smartdesign.base.OpenRecordWithList";

            var contextItem = await CreateMassDataContextItemAsync(recordsNavigationParams);

            return CreateNavigationRequest(sourceForm, new IntentProperty(intentId), contextItem, recordsNavigationParams.OpenInNewTab);
        }

        private async Task<NavigationRequest> CreateDossierNavigationRequestAsync(IFormViewModel sourceForm, WebAppDossierNavigationParams dossierNavigationParams)
        {
            // A missing or unresolvable id falls back to the table intent.
            string intentId = TryResolveIntentDefinition(dossierNavigationParams.IntentId, out IntentDefinition intentDefinition) ?
                intentDefinition.Id : "smartdesign.base.ShowTable";

            var contextItem = await CreateDossierMassDataContextItemAsync(dossierNavigationParams);

            return CreateNavigationRequest(sourceForm, new IntentProperty(intentId), contextItem, dossierNavigationParams.OpenInNewTab);
        }

        /// <summary>
        /// Resolves an exact id first, then searches by the last dot-separated segment. For
        /// example, if "a.b.Edit" is not registered, intents named "Edit" are searched. Among the
        /// matches, an id equal to the request ignoring case ranks first, then ids under the base
        /// prefix. The LINQ ordering is stable, so remaining ties keep the repository's order.
        /// </summary>
        private bool TryResolveIntentDefinition(string intentId, out IntentDefinition intentDefinition)
        {
            intentDefinition = null;

            if (string.IsNullOrEmpty(intentId))
            {
                return false;
            }

            if (_intentDefinitionRepository.TryGetIntentDefinition(intentId, out intentDefinition))
            {
                return true;
            }

            // Without a dot the whole id is the name; an id ending in a dot gives an empty name.
            string intentName = intentId.Contains(".") ? intentId.Substring(intentId.LastIndexOf('.') + 1) : intentId;

            intentDefinition = _intentDefinitionRepository.FindIntent(intentName)
                .OrderByDescending(intent => string.Equals(intent.Id, intentId, StringComparison.OrdinalIgnoreCase))
                .ThenByDescending(intent => intent.Id.StartsWith("smartdesign.base", StringComparison.OrdinalIgnoreCase))
                .FirstOrDefault();

            // False means the out value is null, either from the empty-id case or from no
            // candidates.
            return intentDefinition != null;
        }

        /// <summary>
        /// Adapts the data-carrying paths to the builder overload: a non-null context item is
        /// exported as the target form's main context, and the new-tab flag is added only when
        /// requested.
        /// </summary>
        private NavigationRequest CreateNavigationRequest(IFormViewModel sourceForm, IntentProperty intentProperty, IContextItem contextItem, bool openInNewTab)
        {
            return CreateNavigationRequest(sourceForm, intentProperty, options =>
            {
                if (contextItem != null)
                {
                    options.WithExportedContext(context => { context.ExportMain(contextItem); });
                }

                if (openInNewTab)
                {
                    options.WithFlag(NavigationFlags.OpenInNewTab);
                }
            });
        }

        /// <summary>
        /// Options always start with no flags, and the builder mutates them before the decision
        /// service sees them. Only InvalidNavigationException is translated; other exceptions pass
        /// through unchanged.
        /// </summary>
        private NavigationRequest CreateNavigationRequest(IFormViewModel sourceForm, IntentProperty intentProperty, Action<NavigationOptions> navigationOptionsBuilder = null)
        {
            try
            {
                var navigationOptions = new NavigationOptions(NavigationFlags.None);

                navigationOptionsBuilder?.Invoke(navigationOptions);

                return _navigationDecisionService.CreateNavigationRequest(sourceForm, intentProperty, navigationOptions);
            }
            catch (InvalidNavigationException exception)
            {
                throw new InvalidWebAppNavigationException("An invalid navigation was requested", exception);
            }
        }

        /// <summary>
        /// An unknown object type throws before the try block, so its message stays distinct. Any
        /// exception while loading or cloning is wrapped, with the original kept as inner
        /// exception.
        /// </summary>
        private async Task<IContextItem> CreateDataObjectContextItemForEditAsync(IFormViewModel sourceForm, WebAppRecordNavigationParams recordNavigationParams)
        {
            if (!_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(
                    recordNavigationParams.ObjectTypeName, out IObjectTypeDefinition objectTypeDefinition
                ))
            {
                throw new InvalidWebAppNavigationException("Cannot find requested object type to navigate to.");
            }

            try
            {
                ICoreDataObject coreDataObject = null;
                // For dependent types, the source form's primary data object is searched first, so
                // the clone starts from the instance that form holds. If nothing is found there,
                // the record is loaded from the repository instead.
                if (objectTypeDefinition.IsDependent)
                {
                    var dependentDataObject = await FindDependentDataObjectInstanceAsync(sourceForm, objectTypeDefinition, recordNavigationParams.Gguid);
                    if (dependentDataObject != null)
                    {
                        // Dependent objects are cloned through their own factory method; the
                        // repository path below uses CloneForEditing.
                        coreDataObject = _coreDataObjectFactory.CloneDependentForEditing(dependentDataObject);
                    }
                }

                if (coreDataObject == null)
                {
                    var dataObject = await _dataObjectRepository.GetAsync(objectTypeDefinition.ObjectType, recordNavigationParams.Gguid);
                    coreDataObject = _coreDataObjectFactory.CloneForEditing(dataObject);
                }

                return _contextItemFactory.CreateDataObjectContextItem(coreDataObject);
            }
            catch (Exception exception)
            {
                throw new InvalidWebAppNavigationException("Cannot load data object for the edit mode navigation", exception);
            }
        }

        /// <summary>
        /// Returns null instead of throwing for each ordinary miss: no primary item with a data
        /// object, no dependent object types, or DataUnavailableException. The caller then loads
        /// from the repository; other exceptions propagate to its wrapping catch.
        /// </summary>
        private async Task<IDependentCoreDataObject> FindDependentDataObjectInstanceAsync(IFormViewModel sourceForm, IObjectTypeDefinition objectTypeDefinition, GUID gguid)
        {
            if (sourceForm.Context.TryGetPrimary(out IContextItemWithDataObject contextItemWithDataObject)
                && contextItemWithDataObject.DataObject != null
                && contextItemWithDataObject.DataObject.DependentObjects.HasDependentObjectTypes)
            {
                try
                {
                    return await contextItemWithDataObject.DataObject.DependentObjects.GetAsync(objectTypeDefinition.ObjectType, gguid);
                }
                catch (DataUnavailableException)
                {
                }
            }

            return null;
        }

        /// <summary>
        /// The read path does not clone: the loaded object becomes both the only entry of the mass
        /// data and the selected object.
        /// </summary>
        private async Task<IContextItem> CreateMassDataContextItemWithSingleDataObjectAsync(WebAppRecordNavigationParams recordNavigationParams)
        {
            if (!_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(
                    recordNavigationParams.ObjectTypeName, out IObjectTypeDefinition objectTypeDefinition
                ))
            {
                throw new InvalidWebAppNavigationException("Cannot find requested object type to navigate to.");
            }

            ICoreDataObject coreDataObject = null;

            try
            {
                var dataObject = await _dataObjectRepository.GetAsync(objectTypeDefinition.ObjectType, recordNavigationParams.Gguid);
                coreDataObject = dataObject;

                var coreMassData = new CoreMassData(new[] { coreDataObject });

                return new WebAppRecordMassDataContextItem(coreMassData, coreDataObject, objectTypeDefinition);
            }
            catch (BackendException)
            {
                // Here coreDataObject is still null, because GetAsync threw before the assignment.
                // The item therefore keeps the type and caption but has an empty set and no
                // selection.
                ICoreMassData coreMassData = new CoreMassData();
                return new WebAppRecordMassDataContextItem(coreMassData, coreDataObject, objectTypeDefinition);
            }
        }

        /// <summary>
        /// Loads all requested records in one backend query and optionally preselects one of them.
        /// </summary>
        private async Task<IContextItem> CreateMassDataContextItemAsync(WebAppRecordsNavigationParams recordsNavigationParams)
        {
            if (!_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(
                    recordsNavigationParams.ObjectTypeName, out IObjectTypeDefinition objectTypeDefinition
                ))
            {
                throw new InvalidWebAppNavigationException("Cannot find requested object type to navigate to.");
            }

            ICoreDataObject selectedCoreDataObject = null;
            ICoreMassData coreMassData;

            try
            {
                // A null or empty id list skips the backend entirely and produces an empty set.
                if (recordsNavigationParams.Gguids != null && recordsNavigationParams.Gguids.Any())
                {
                    // Matches the Gguid field against all given ids, with the team filter from
                    // CreateAllAccessible for this type; ids with no returned record simply do not
                    // appear.
                    var query = new Query()
                    {
                        Filter = new GuidsComparisonFilter(
                            FieldNames.Gguid, ComparisonOperator.In, recordsNavigationParams.Gguids
                        ),
                        TeamFilter = TeamFilter.CreateAllAccessible(objectTypeDefinition.ObjectType.Name)
                    };

                    // Only the fields resolved for list display are requested, not whole records.
                    var fieldNames = _fieldResolverService.ResolveFieldsForList(objectTypeDefinition.ObjectType);
                    var dataObjects = await _backend.GetDataObjectList(
                        objectTypeDefinition.ObjectType.Name, query, fields: fieldNames
                    );
                    coreMassData = _coreDataObjectFactory.CreateCoreMassData(
                        dataObjects, objectTypeDefinition.ObjectType
                    );

                    // The selected id only takes effect when it is among the returned objects;
                    // otherwise nothing is selected and no error is raised.
                    if (recordsNavigationParams.SelectedGguid != null)
                    {
                        selectedCoreDataObject = coreMassData.Objects.FirstOrDefault(
                            coreDataObject => coreDataObject.GGUID == recordsNavigationParams.SelectedGguid
                        );
                    }
                }
                else
                {
                    coreMassData = new CoreMassData();
                }
            }
            catch (BackendException)
            {
                // Backend failures degrade to an empty list, while an unknown object type still
                // throws above.
                coreMassData = new CoreMassData();
            }

            return new WebAppRecordMassDataContextItem(coreMassData, selectedCoreDataObject, objectTypeDefinition);
        }

        /// <summary>
        /// Builds a context item from a dossier definition whose data source is the loaded source
        /// record, optionally narrowed to some object types and with one record preselected.
        /// </summary>
        private async Task<IContextItem> CreateDossierMassDataContextItemAsync(WebAppDossierNavigationParams dossierNavigationParams)
        {
            if (!_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(
                    dossierNavigationParams.SourceObjectTypeName, out IObjectTypeDefinition objectTypeDefinition
                ))
            {
                throw new InvalidWebAppNavigationException("Cannot find requested object type to navigate to.");
            }

            ICoreDataObject coreDataObject;

            try
            {
                // Unlike the record paths, a failed source load aborts the navigation instead of
                // yielding an empty item.
                var dataObject = await _dataObjectRepository.GetAsync(objectTypeDefinition.ObjectType, dossierNavigationParams.SourceGguid);
                coreDataObject = dataObject;
            }
            catch (BackendException)
            {
                throw new InvalidWebAppNavigationException("Cannot load source object for the dossier navigation");
            }

            var contextItemDefinition = new DossierMassDataContextItemDefinition();
            // Later steps reach the created item through optional interfaces; if the factory's
            // item lacks one, that step is skipped silently.
            var contextItem = _contextItemFactory.CreateContextItem<MassDataContextItem>(contextItemDefinition);

            (contextItem as IContextItemWithDataObjectSource)?.InitializeDataObjectSource(new CoreDataObjectReference(coreDataObject));

            // A null name list leaves the type filter untouched. Unknown names are dropped, so a
            // list with only unknown names sets an empty filter. The LINQ query is lazy, so the
            // lookups run only when SetObjectTypeFilter enumerates it.
            if (dossierNavigationParams.DossierObjectTypeNames != null && contextItem is IMassDataContextItemWithObjectTypeFilter objectTypeFilterContextItem)
            {
                var objectTypes = dossierNavigationParams.DossierObjectTypeNames
                    .Select(objectTypeName => _objectTypeDefinitionRepository.TryGetObjectType(objectTypeName, out var objectType) ? objectType : null)
                    .Where(objectType => objectType != null);

                objectTypeFilterContextItem.SetObjectTypeFilter(objectTypes);
            }

            // Preselection needs an id, a type name and a known type; if any piece is missing,
            // selection is skipped without error.
            if (dossierNavigationParams.SelectedGguid != null
                && !string.IsNullOrEmpty(dossierNavigationParams.SelectedObjectTypeName)
                && _objectTypeDefinitionRepository.TryGetObjectTypeDefinition(
                    dossierNavigationParams.SelectedObjectTypeName, out IObjectTypeDefinition selectedObjectTypeDefinition
                )
            )
            {
                // Only a partial object holding the id is built, with no backend load; the cast
                // uses GUID's explicit conversion to string.
                var dataObject = new DataObject(selectedObjectTypeDefinition.ObjectType.Name);
                dataObject.SetField(FieldNames.Gguid, (string)dossierNavigationParams.SelectedGguid);

                var coreDataObject2 = _coreDataObjectFactory.CreatePartial(dataObject, selectedObjectTypeDefinition.ObjectType);
                await contextItem.SelectDataObjectAsync(coreDataObject2);
            }

            return contextItem;
        }

        /// <summary>
        /// Goes through an in-memory transition instead of a registered intent. The finished
        /// handler is attached as a form parameter for the search form's dismissed event.
        /// </summary>
        public NavigationRequest CreateSearchNavigationRequest(IFormViewModel sourceForm, ObjectTypeName objectTypeName, WebAppSearchQuery searchQuery, FormEventHandler<FormDismissedEvent> finishedEventHandler)
        {
            var transition = CreateSearchNavigationTransition(objectTypeName, searchQuery);

            return _navigationDecisionService.CreateNavigationRequestFromTransition(
                sourceForm, transition, new NavigationOptions(NavigationFlags.None).WithFormParameters(parameters =>
                {
                    parameters.WithEventHandler(finishedEventHandler);
                })
            );
        }

        private Transition CreateSearchNavigationTransition(ObjectTypeName objectTypeName, WebAppSearchQuery searchQuery)
        {
            // The intent exists only in memory: a read-mode overlay that is never registered in
            // the intent repository.
            var intentDefinition = new IntentDefinition("dorvalin.internal".AppendId("OpenWebAppSearch"), FormState.Read, IntentType.Overlay, 0);
            var formDefinition = CreateSearchFormDefinition(objectTypeName, searchQuery);

            return new Transition(intentDefinition, formDefinition);
        }

        private FormDefinition CreateSearchFormDefinition(ObjectTypeName objectTypeName, WebAppSearchQuery searchQuery)
        {
            if (!_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(objectTypeName, out IObjectTypeDefinition objectTypeDefinition))
            {
                throw new InvalidWebAppNavigationException($"Object type {objectTypeName} does not exist.");
            }

            // Through the null-conditional chains, a null search query means no filter, no
            // ordering, and the recently-used list included.
            bool hasQueryParameters = searchQuery?.Query?.Filter != null || searchQuery?.Query?.OrderBy != null;
            bool showResultsWithEmptySearchTerm = searchQuery?.ShowResultsWithEmptySearchTerm ?? false;
            // Showing all results for an empty search term and showing the recently-used list
            // exclude each other. For example, ShowResultsWithEmptySearchTerm true gives a form
            // with just the search field and the results list.
            bool includeRecentlyUsedList = !showResultsWithEmptySearchTerm;

            // Only a Read state is defined, matching the read-mode intent built for this form.
            return new FormDefinition("dorvalin.internal".AppendId("WebAppSearch"), "dorvalin.internal")
            {
                Context = CreateSearchFormContextDefinition(objectTypeDefinition.ObjectType, hasQueryParameters, searchQuery?.Query, includeRecentlyUsedList),
                States = new Dictionary<FormState, StateDefinition>()
                {
                    {
                        FormState.Read,
                        CreateSearchFormStateDefinition(objectTypeDefinition, showResultsWithEmptySearchTerm, includeRecentlyUsedList)
                    }
                }
            };
        }

        private ContextDefinition CreateSearchFormContextDefinition(ObjectType objectType, bool hasQueryParameters, LorleRix.DomainEntity.Query.Query searchQuery, bool includeRecentlyUsedList)
        {
            var contextDefinition = new ContextDefinition();

            // The search item is added as primary and gets filter and ordering; without query
            // parameters it gets no query at all.
            var contextItem = new DataObjectMassDataContextItemDefinition(objectType)
            {
                Query = hasQueryParameters ? new ContextItemQueryDefinition(searchQuery.Filter, searchQuery.OrderBy, null) : null
            };

            contextDefinition.Add(CONTEXTITEM_SEARCH, contextItem);

            if (includeRecentlyUsedList)
            {
                // Recently used entries share the caller's filter but not its ordering.
                var contextItemWithQueryFilter = new LastUsedMassDataContextItemDefinition(objectType)
                {
                    Query = hasQueryParameters ? new ContextItemQueryDefinition(searchQuery.Filter, null, null) : null
                };

                // Explicitly non-primary, so the search results item above stays primary.
                contextDefinition.Add(CONTEXTITEM_RECENTLYUSED, contextItemWithQueryFilter, primary: false);
            }

            return contextDefinition;
        }

        private StateDefinition CreateSearchFormStateDefinition(IObjectTypeDefinition objectTypeDefinition, bool showResultsWithEmptySearchTerm, bool includeRecentlyUsedList)
        {
            // Widgets and ratios come back together because the layout pairs them by index.
            var widgets = CreateSearchFormWidgetDefinitions(showResultsWithEmptySearchTerm, includeRecentlyUsedList, out var widgetRatios);

            return new StateDefinition()
            {
                Header = CreateSearchFormHeader(objectTypeDefinition),
                Content = new VerticalLayoutDefinition()
                {
                    Children = widgets,
                    Ratio = widgetRatios
                }
            };
        }

        private IFormHeaderDefinition CreateSearchFormHeader(IObjectTypeDefinition objectTypeDefinition)
        {
            // The header title is the type's plural display name, and its only default view action
            // is the cancel command.
            return new DefaultHeaderDefinition()
            {
                Title = new ScriptableProperty<string>(objectTypeDefinition.DisplayNamePlural),
                ViewActionDefaults = new List<ActionProperty>(new[] { new CommandProperty("smartdesign.base.cancel") })
            };
        }

        private List<IBaseWidgetDefinition> CreateSearchFormWidgetDefinitions(bool showResultsWithEmptySearchTerm, bool includeRecentlyUsedList, out List<int> widgetRatios)
        {
            // HideTargetViewerWhenEmpty reduces to not-show-all, because includeRecentlyUsedList
            // is its negation. For example, show-all false gives true || true, and show-all true
            // gives false || false.
            var searchField = new SearchFieldWidgetDefinition()
            {
                TargetViewer = WIDGET_LIST_SEARCH,
                HideTargetViewerWhenEmpty = !showResultsWithEmptySearchTerm || includeRecentlyUsedList
            };

            var widgets = new List<IBaseWidgetDefinition>()
            {
                searchField,
                new ListDefinition()
                {
                    Name = WIDGET_LIST_SEARCH,
                    DataSource = new MassDataContextItemProperty(CONTEXTITEM_SEARCH),
                    EntryAction = new CommandProperty("dorvalin.internal.Apply")
                },
            };

            // Each ratio pairs with the widget at the same index, so a widget added below needs a
            // matching ratio added with it.
            widgetRatios = new List<int>()
            {
                0, 1
            };

            if (includeRecentlyUsedList)
            {
                // The search field names the recently-used list under WidgetsToHide; the name must
                // match the list's Name below.
                searchField.WidgetsToHide = new List<string>(new[] { WIDGET_LIST_RECENTLYUSED });

                widgets.Add(
                    new EmbeddedListDefinition()
                    {
                        Name = WIDGET_LIST_RECENTLYUSED,
                        DataSource = new MassDataContextItemProperty(CONTEXTITEM_RECENTLYUSED),
                        Caption = Strings.LastUsedCaption,
                        MaxItemsShown = 7,
                        ExtendedListEntryMode = ExtendedListEntryMode.Auto,
                        HideWhenEmpty = true,
                        EntryAction = new CommandProperty("dorvalin.internal.Apply")
                    }
                );

                widgetRatios.Add(0);
            }

            return widgets;
        }

        /// <summary>
        /// An in-memory mass data item: its content is supplied at construction, and its load
        /// override does nothing further.
        /// </summary>
        private sealed class WebAppRecordMassDataContextItem : MassDataContextItem, IMassDataContextItemWithObjectType
        {
            public ObjectType ObjectType { get; }

            public WebAppRecordMassDataContextItem(
                ICoreMassData coreMassData, ICoreDataObject selectedCoreDataObject,
                IObjectTypeDefinition objectTypeDefinition
            ) : base(null)
            {
                ObjectType = objectTypeDefinition.ObjectType;
                SummaryConfiguration = SummaryConfiguration.Create(objectTypeDefinition);

                // Without a plural display name, the caption keeps the base class default.
                if (!string.IsNullOrEmpty(objectTypeDefinition.DisplayNamePlural))
                {
                    Caption = objectTypeDefinition.DisplayNamePlural;
                }

                // The data is set before the selection, so a selected object passed in is already
                // among the entries when it is selected.
                ReplaceMassData(coreMassData);

                if (selectedCoreDataObject != null)
                {
                    SelectDataObjectAsync(selectedCoreDataObject);
                }
            }

            /// <summary>
            /// Completes at once without loading anything, so the mass data set in the constructor
            /// is not replaced by a load.
            /// </summary>
            protected override Task LoadMassDataAsync()
            {
                return Task.FromResult(true);
            }
        }
    }
}
