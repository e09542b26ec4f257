/*
 * Builds navigation requests that open a generated record-selection form. Each public method first
 * builds a context definition, wraps it with a fixed internal intent and a form definition into a
 * Transition, then hands that to the navigation decision service along with options carrying the
 * dismissal handler and a SearchFormParameter. One overload queries records of an object type and
 * can add a recently-used list; the other imports a caller-supplied mass-data context item and
 * never shows that list.
 */
using System.Collections.Generic;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Common;
using DorvaLin.Core.DSL.Model.Context;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Intent;
using DorvaLin.Core.DSL.Model.State;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Header;
using DorvaLin.Core.DSL.Model.Widget.Definition.Layout;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;
using DorvaLin.Core.DSL.Model.Widget.Definition.SearchField;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Widget.Search;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Form.Events;
using DorvaLin.Core.Framework.Navigation;
using LorleRix.DomainEntity.Query;

namespace DorvaLin.Core.DSL.ViewModel.Navigation
{
    public class RecordSelectionNavigationFactory : IRecordSelectionNavigationFactory
    {
        /// <summary>
        /// Names of the list widgets and keys of the context items; the search field targets lists
        /// by name and each list reads its context item by key, so a rename must change both sides.
        /// </summary>
        private const string WIDGET_LIST_PRIMARY = "records";
        private const string WIDGET_LIST_RECENTLYUSED = "recentlyUsed";
        private const string CONTEXTITEM_PRIMARY = "md";
        private const string CONTEXTITEM_RECENTLYUSED = "recentlyUsedMD";

        private readonly INavigationDecisionService _navigationDecisionService;

        public RecordSelectionNavigationFactory(INavigationDecisionService navigationDecisionService)
        {
            _navigationDecisionService = navigationDecisionService;
        }

        /// <summary>
        /// The search parameter's second argument is the inverse of showRecentlyUsed: false when
        /// the recently-used list is shown, true otherwise. A null query leaves both context items
        /// without a query definition.
        /// </summary>
        public NavigationRequest CreateNavigationRequest(IFormViewModel sourceForm, ObjectType objectType, Query query,
            string title, bool showRecentlyUsed, string initialSearchTerm, FormEventHandler<FormDismissedEvent> finishedEventHandler)
        {
            ContextDefinition contextDefinition = CreateContextDefinitionWithQuery(objectType, query, showRecentlyUsed);
            Transition transition = CreateTransition(contextDefinition, title, showRecentlyUsed);

            return _navigationDecisionService.CreateNavigationRequestFromTransition(sourceForm, transition,
                new NavigationOptions().WithFormParameters(parameters => parameters
                    .WithEventHandler(finishedEventHandler)
                    .WithParameter(new SearchFormParameter(initialSearchTerm, !showRecentlyUsed))));
        }

        /// <summary>
        /// For a caller that already holds a searchable mass-data context item: it is exported as
        /// the main context and the form's primary item is an imported one, so no object type or
        /// query is needed; recently-used is always off and the search parameter's flag is always
        /// true.
        /// </summary>
        public NavigationRequest CreateNavigationRequest(IFormViewModel sourceForm, IMassDataContextItemWithSearch contextItem,
            string title, string initialSearchTerm, FormEventHandler<FormDismissedEvent> finishedEventHandler)
        {
            ContextDefinition contextDefinition = CreateContextDefinitionWithImportedMassData();
            Transition transition = CreateTransition(contextDefinition, title, false);

            return _navigationDecisionService.CreateNavigationRequestFromTransition(sourceForm, transition, 
                new NavigationOptions()
                    .WithExportedContext(exportedContext => exportedContext.ExportMain(contextItem))
                    .WithFormParameters(parameters =>
                    {
                        parameters.WithEventHandler(finishedEventHandler);
                        parameters.WithParameter(new SearchFormParameter(initialSearchTerm, true));
                    }));
        }

        private Transition CreateTransition(ContextDefinition contextDefinition, string title, bool showRecentlyUsed)
        {
            // Every request uses the same internal intent id, the read state and 0 as the last
            // argument; the form below defines only FormState.Read, matching this intent.
            var intentDefinition = new IntentDefinition(
                "dorvalin.internal".AppendId("OpenRecordSelection"), FormState.Read, IntentType.Default, 0);

            var formDefinition = CreateFormDefinition(contextDefinition, title, showRecentlyUsed);

            return new Transition(intentDefinition, formDefinition);
        }

        private FormDefinition CreateFormDefinition(ContextDefinition contextDefinition, string title, bool showRecentlyUsed) =>
            new FormDefinition("dorvalin.internal".AppendId("RecordSelection"), "dorvalin.internal")
            {
                Context = contextDefinition,
                States = new Dictionary<FormState, StateDefinition>
                {
                    { FormState.Read, CreateStateDefinition(title, showRecentlyUsed) }
                }
            };

        private ContextDefinition CreateContextDefinitionWithImportedMassData()
        {
            var contextDefinition = new ContextDefinition();

            var importedMassDataContextItemDefinition = new MassDataContextItemDefinition();
            // Same key as the query-based primary item, so the list built in
            // CreateWidgetDefinitions binds to either; the last flag is true here and false there.
            contextDefinition.Add(CONTEXTITEM_PRIMARY, importedMassDataContextItemDefinition, true, true);

            return contextDefinition;
        }

        private ContextDefinition CreateContextDefinitionWithQuery(ObjectType objectType, Query query, bool showRecentlyUsed)
        {
            var contextDefinition = new ContextDefinition();
            // One query definition instance, or null, is shared by the primary and recently-used
            // items, so both carry the same query.
            var queryDefinition = query != null ? new ContextItemQueryDefinition(query) : null;

            var recordMassDataContextItemDefinition = new DataObjectMassDataContextItemDefinition(objectType)
            {
                Query = queryDefinition
            };
            contextDefinition.Add(CONTEXTITEM_PRIMARY, recordMassDataContextItemDefinition, true, false);

            if (showRecentlyUsed)
            {
                var recentlyUsedMassDataContextItemDefinition = new LastUsedMassDataContextItemDefinition(objectType)
                {
                    Query = queryDefinition
                };
                // Added with both flags false, unlike the primary item whose first flag is true.
                contextDefinition.Add(CONTEXTITEM_RECENTLYUSED, recentlyUsedMassDataContextItemDefinition, false, false);
            }

            return contextDefinition;
        }

        private StateDefinition CreateStateDefinition(string title, bool showRecentlyUsed)
        {
            // Ratios are built in step with the widgets, one entry per child in the same order.
            List<IBaseWidgetDefinition> widgetDefinitions = CreateWidgetDefinitions(showRecentlyUsed, out var widgetRatios);

            return new StateDefinition()
            {
                Header = CreateHeaderDefinition(title),
                Content = new VerticalLayoutDefinition()
                {
                    Children = widgetDefinitions,
                    Ratio = widgetRatios
                }
            };
        }

        private IFormHeaderDefinition CreateHeaderDefinition(string title)
        {
            // Apply is registered as an action default and the base cancel command as a view
            // action default; these command ids are the same for every record-selection form.
            var headerDefinition = new DefaultHeaderDefinition()
            {
                Title = new ScriptableProperty<string>(title),
                ActionDefaults = new List<ActionProperty>
                {
                    new CommandProperty("dorvalin.internal.Apply")
                },
                ViewActionDefaults = new List<ActionProperty>
                {
                    new CommandProperty("smartdesign.base.cancel")
                }
            };

            return headerDefinition;
        }

        private List<IBaseWidgetDefinition> CreateWidgetDefinitions(bool showRecentlyUsed, out List<int> widgetRatios)
        {
            var widgetsDefinitions = new List<IBaseWidgetDefinition>();
            widgetRatios = new List<int>();

            // HideTargetViewerWhenEmpty follows showRecentlyUsed, so the primary list's
            // hide-when-empty setting is on only when a recently-used list is also present.
            var searchFieldDefinition = new SearchFieldWidgetDefinition()
            {
                TargetViewer = WIDGET_LIST_PRIMARY,
                HideTargetViewerWhenEmpty = showRecentlyUsed
            };

            widgetsDefinitions.Add(searchFieldDefinition);
            // Ratio 0 for the search field and 1 for each list: with recently-used shown the
            // ratios are [0, 1, 1], otherwise [0, 1].
            widgetRatios.Add(0);

            var listDefinition = new ListDefinition()
            {
                Name = WIDGET_LIST_PRIMARY,
                DataSource = new MassDataContextItemProperty(CONTEXTITEM_PRIMARY),
                EntryAction = new IntentProperty("smartdesign.base.None")
            };

            widgetsDefinitions.Add(listDefinition);
            widgetRatios.Add(1);

            if (showRecentlyUsed)
            {
                // WidgetsToHide is set only in this branch, naming the recently-used list for the
                // search field to hide; otherwise it keeps its default.
                searchFieldDefinition.WidgetsToHide = new List<string>() { WIDGET_LIST_RECENTLYUSED };

                var recentlyUsedListDefinition = new ListDefinition()
                {
                    Name = WIDGET_LIST_RECENTLYUSED,
                    DataSource = new MassDataContextItemProperty(CONTEXTITEM_RECENTLYUSED),
                    Caption = Strings.LastUsedCaption,
                    EntryAction = new IntentProperty("smartdesign.base.None")
                };
                widgetsDefinitions.Add(recentlyUsedListDefinition);

                widgetRatios.Add(1);
            }

            return widgetsDefinitions;
        }
    }
}
