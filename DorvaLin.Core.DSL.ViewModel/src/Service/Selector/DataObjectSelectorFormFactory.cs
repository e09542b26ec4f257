/*
 * Builds, entirely in code, a modal form for picking one data object and wraps it in a navigation
 * request from the source form. Both public methods follow the same chain: a header whose only
 * default action is cancel, a context definition, a set of widgets with layout ratios, a form
 * definition with a single Read state, and a modal transition. The caller's handler is attached to
 * OnModalFormFinished. One variant searches all records of an object type and also lists recently
 * used ones; the other lists only the options held by the caller's existing mass data context
 * item.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.DSL.Model.Command;
using DorvaLin.Core.DSL.Model.Common;
using DorvaLin.Core.DSL.Model.Context;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Navigation;
using DorvaLin.Core.DSL.Model.State;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Widget.Definition.Header;
using DorvaLin.Core.DSL.Model.Widget.Definition.Layout;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;
using DorvaLin.Core.DSL.Model.Widget.Definition.SearchField;
using DorvaLin.Core.DSL.Model.Widget.Property;

namespace DorvaLin.Core.DSL.ViewModel.Service.Selector {
    public class DataObjectSelectorFormFactory {
        private readonly INavigationDecisionService _navigationDecisionService;

        /// <summary>
        /// These widget names link the search field to the lists: the search field's TargetViewer
        /// and WidgetsToHide refer to them.
        /// </summary>
        private const string WIDGET_LIST_SEARCH = "searchResults";
        private const string WIDGET_LIST_RECENTLYUSED = "recentlyUsed";

        /// <summary>
        /// Names of the context items that the lists bind to through MassDataProperty.
        /// </summary>
        private const string CONTEXTITEM_SEARCH = "searchMD";
        private const string CONTEXTITEM_RECENTLYUSED = "recentlyUsedMD";

        public DataObjectSelectorFormFactory(INavigationDecisionService navigationDecisionService) {
            _navigationDecisionService = navigationDecisionService;
        }

        /// <summary>
        /// The optional query is set on both the search item and the recently used item, so both
        /// lists are narrowed the same way.
        /// </summary>
        public virtual NavigationRequest CreateSelectFromAllRecordNavigationRequest(IFormViewModel sourceForm,
            ObjectType objectType,
            string popUpTitle,
            Func<IFormViewModel, ModalFormResult, Task> finishedEventHandlerTask,
            ContextItemQueryDefinition query = null) {
            var headerDefinition = CreateHeaderDefinition(popUpTitle);
            var contextDefinition = CreateSearchInAllRecordsContextDefinition(objectType, query);
            var widgetData = CreateSelectFromAllRecordsWidgetDefinitions();
            var formDefinition = CreateFormDefinition(contextDefinition, headerDefinition, widgetData);
            var transition = CreateNavigationTransition(formDefinition);

            return _navigationDecisionService.CreateNavigationRequestFromTransition(sourceForm, transition, new NavigationOptions()
                .WithFormParameters(parameters => parameters.WithEventHandler(FormEvent.OnModalFormFinished, finishedEventHandlerTask)));
        }

        private IFormHeaderDefinition CreateHeaderDefinition(string popUpTitle) {
            var headerDefinition = new DefaultHeaderDefinition();
            headerDefinition.Title = popUpTitle;

            // Cancel is the header's only default action; picking an entry goes through the lists'
            // Apply command instead.
            headerDefinition.ViewActionDefaults = new List<ActionProperty> {
                    new CommandProperty("smartdesign.base.cancel")
            };

            return headerDefinition;
        }

        private ContextDefinition CreateSearchInAllRecordsContextDefinition(ObjectType objectType, ContextItemQueryDefinition query) {
            var contextDefinition = new ContextDefinition();

            // Only this item is marked Primary; the recently used item is not.
            var searchItemDefinition = new DataObjectMassDataContextItemDefinition(CONTEXTITEM_SEARCH, objectType) {
                Query = query,
                Primary = true
            };

            contextDefinition.Add(searchItemDefinition);

            var recentlyUsedItemDefinition = new LastUsedMassDataContextItemDefinition(CONTEXTITEM_RECENTLYUSED, objectType) {
                Query = query
            };

            contextDefinition.Add(recentlyUsedItemDefinition);

            return contextDefinition;
        }

        private Transition CreateNavigationTransition(FormDefinition formDefinition) {
            // Both forms share this fixed intent id and open modally in the Read state, which is
            // the one state CreateFormDefinition defines.
            var intentDefinition = new IntentDefinition(DefinitionIdExtensions.AppendId("dorvalin.internal", "OpenSelectDataObjects"), FormState.Read, IntentType.Modal);
            var transition = new Transition(intentDefinition, formDefinition, null);

            return transition;
        }

        private FormDefinition CreateFormDefinition(ContextDefinition contextDefinition, IFormHeaderDefinition headerDefinition, WidgetsData widgetData) {
            // The states dictionary holds only Read, the same state that the transition's intent
            // requests.
            return new FormDefinition("dorvalin.internal".AppendId("SelectDataObjects"), "dorvalin.internal") {
                Context = contextDefinition,
                States = new Dictionary<FormState, StateDefinition> {{FormState.Read, CreateStateDefinition(headerDefinition, widgetData)}}
            };
        }

        private StateDefinition CreateStateDefinition(IFormHeaderDefinition headerDefinition, WidgetsData widgetData) {
            // Children and Ratio are index-aligned lists taken from WidgetsData; each ratio
            // belongs to the widget at the same position.
            var state = new StateDefinition {
                Header = headerDefinition,
                Content = new VerticalLayoutDefinition {
                    Children = widgetData.Definitions,
                    Ratio = widgetData.Ratios
                }
            };

            return state;
        }

        private WidgetsData CreateSelectFromAllRecordsWidgetDefinitions() {
            var widgetDefinitions = new List<IBaseWidgetDefinition>();
            // The search field feeds the searchResults list, hides that list while it is empty,
            // and names the recently used list in WidgetsToHide.
            widgetDefinitions.Add(new SearchFieldWidgetDefinition {
                TargetViewer = WIDGET_LIST_SEARCH,
                HideTargetViewerWhenEmpty = true,
                WidgetsToHide = new List<string> {WIDGET_LIST_RECENTLYUSED}
            });
            widgetDefinitions.Add(new ListDefinition {
                Name = WIDGET_LIST_SEARCH,
                DataSource = new MassDataProperty(CONTEXTITEM_SEARCH),
                EntryAction = new CommandProperty("dorvalin.internal.Apply")
            });
            // Shows up to seven recently used entries and hides itself when there are none.
            widgetDefinitions.Add(new EmbeddedListDefinition {
                Name = WIDGET_LIST_RECENTLYUSED,
                DataSource = new MassDataProperty(CONTEXTITEM_RECENTLYUSED),
                Caption = Strings.LastUsedCaption,
                MaxItemsShown = 7,
                ExtendedListEntryMode = ExtendedListEntryMode.Expanded,
                HideWhenEmpty = true,
                EntryAction = new CommandProperty("dorvalin.internal.Apply")
            });

            // One ratio per widget, in order: search field 0, search results list 1, recently used
            // list 0. The results list is therefore the only child with a nonzero share.
            var ratios = new List<int> { 0, 1, 0 };

            return new WidgetsData(widgetDefinitions, ratios);
        }

        public virtual NavigationRequest CreateSelectFromPredefinedRecordsNavigationRequest(IFormViewModel sourceForm,
            IMassDataContextItemWithObjectType possibleOptions,
            string popUpTitle,
            Func<IFormViewModel, ModalFormResult, Task> finishedEventHandlerTask) {
            // The new form's context item reuses the source item's name, so the imported item, the
            // item exported through ExportMain and the list binding all share that name.
            var contextItemName = possibleOptions.Definition.Name;
            var headerDefinition = CreateHeaderDefinition(popUpTitle);
            var contextDefinition = CreateSelectFromPredefinedRecordsContextDefinition(possibleOptions.ObjectType, contextItemName);
            var widgetData = CreateSelectFromPredefinedRecordsFormWidgetDefinitions(contextItemName);
            var formDefinition = CreateFormDefinition(contextDefinition, headerDefinition, widgetData);
            var transition = CreateNavigationTransition(formDefinition);

            return _navigationDecisionService.CreateNavigationRequestFromTransition(sourceForm, transition, new NavigationOptions()
                .WithExportedContext(context => context.ExportMain(possibleOptions))
                .WithFormParameters(parameters => parameters.WithEventHandler(FormEvent.OnModalFormFinished, finishedEventHandlerTask)));
        }

        private ContextDefinition CreateSelectFromPredefinedRecordsContextDefinition(ObjectType objectType, string contextItemName) {
            var contextDefinition = new ContextDefinition();
            // Imported is set and no query is given, so the list shows the item exported from the
            // source form.
            var searchItemDefinition = new DataObjectMassDataContextItemDefinition(contextItemName, objectType) {
                Query = null,
                Primary = true,
                Imported = true
            };

            contextDefinition.Add(searchItemDefinition);

            return contextDefinition;
        }

        private WidgetsData CreateSelectFromPredefinedRecordsFormWidgetDefinitions(string contextItemName) {
            // There is no recently used list here, so the search field has nothing to hide besides
            // its own empty target.
            var widgetDefinitions = new List<IBaseWidgetDefinition> {
                new SearchFieldWidgetDefinition {
                    TargetViewer = WIDGET_LIST_SEARCH,
                    HideTargetViewerWhenEmpty = true
                },
                new ListDefinition {
                    Name = WIDGET_LIST_SEARCH,
                    DataSource = new MassDataProperty(contextItemName),
                    EntryAction = new CommandProperty("dorvalin.internal.Apply")
                }
            };

            // The ratios match the two widgets: search field 0, list 1.
            var ratios = new List<int> { 0, 1 };

            return new WidgetsData(widgetDefinitions, ratios);
        }

        /// <summary>
        /// Pairs widget definitions with their layout ratios; the two lists must keep the same
        /// length and order.
        /// </summary>
        private class WidgetsData {
            public WidgetsData(List<IBaseWidgetDefinition> definitions, List<int> ratios) {
                Definitions = definitions;
                Ratios = ratios;
            }

            public List<IBaseWidgetDefinition> Definitions { get; }

            public List<int> Ratios { get; }
        }
    }
}
