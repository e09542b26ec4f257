/*
 * Builds a tree of widget view models from a tree of widget definitions, depth first.
 * CreateWidgetViewModel first builds the view models for all child definitions, then the parent's
 * own view model. It then applies the optional mode, initializes the view model and its
 * conditions, and hands the children to parents that accept them. The parent's own view model
 * comes from an optional custom factory, tried before or after the built-in mapping according to
 * its precedence flag, or from a long chain of type checks that mostly construct through IOC. The
 * context, mode override and custom factory are passed unchanged to every descendant, and
 * definitions that yield no view model are dropped from their parent's children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorvaLin.Core.Base;
using DorvaLin.Core.DSL.Model.Form;
using DorvaLin.Core.DSL.Model.Widget.Definition;
using DorvaLin.Core.DSL.Model.Widget.Definition.Appselection;
using DorvaLin.Core.DSL.Model.Widget.Definition.BusinessCard;
using DorvaLin.Core.DSL.Model.Widget.Definition.Buttons;
using DorvaLin.Core.DSL.Model.Widget.Definition.Calendar;
using DorvaLin.Core.DSL.Model.Widget.Definition.Chart;
using DorvaLin.Core.DSL.Model.Widget.Definition.Cockpit;
using DorvaLin.Core.DSL.Model.Widget.Definition.ContactPersons;
using DorvaLin.Core.DSL.Model.Widget.Definition.Distribution;
using DorvaLin.Core.DSL.Model.Widget.Definition.Document;
using DorvaLin.Core.DSL.Model.Widget.Definition.Email;
using DorvaLin.Core.DSL.Model.Widget.Definition.Embedded;
using DorvaLin.Core.DSL.Model.Widget.Definition.Events;
using DorvaLin.Core.DSL.Model.Widget.Definition.Field;
using DorvaLin.Core.DSL.Model.Widget.Definition.FieldGroup;
using DorvaLin.Core.DSL.Model.Widget.Definition.Group;
using DorvaLin.Core.DSL.Model.Widget.Definition.Header;
using DorvaLin.Core.DSL.Model.Widget.Definition.Internal;
using DorvaLin.Core.DSL.Model.Widget.Definition.Internal.Duration;
using DorvaLin.Core.DSL.Model.Widget.Definition.Internal.ProductCatalog;
using DorvaLin.Core.DSL.Model.Widget.Definition.Layout;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;
using DorvaLin.Core.DSL.Model.Widget.Definition.Map;
using DorvaLin.Core.DSL.Model.Widget.Definition.Metric;
using DorvaLin.Core.DSL.Model.Widget.Definition.Parents;
using DorvaLin.Core.DSL.Model.Widget.Definition.Permissions;
using DorvaLin.Core.DSL.Model.Widget.Definition.PicassoSearch;
using DorvaLin.Core.DSL.Model.Widget.Definition.Report;
using DorvaLin.Core.DSL.Model.Widget.Definition.SearchField;
using DorvaLin.Core.DSL.Model.Widget.Definition.SmartSearch;
using DorvaLin.Core.DSL.Model.Widget.Definition.Summary;
using DorvaLin.Core.DSL.ViewModel.Widget;
using DorvaLin.Core.DSL.ViewModel.Widget.Address;
using DorvaLin.Core.DSL.ViewModel.Widget.Address.AddressActions;
using DorvaLin.Core.DSL.ViewModel.Widget.Appselection;
using DorvaLin.Core.DSL.ViewModel.Widget.BusinessCard;
using DorvaLin.Core.DSL.ViewModel.Widget.Buttons;
using DorvaLin.Core.DSL.ViewModel.Widget.Calendar;
using DorvaLin.Core.DSL.ViewModel.Widget.Chart;
using DorvaLin.Core.DSL.ViewModel.Widget.Cockpit;
using DorvaLin.Core.DSL.ViewModel.Widget.ContactPersonList;
using DorvaLin.Core.DSL.ViewModel.Widget.Distribution;
using DorvaLin.Core.DSL.ViewModel.Widget.Document;
using DorvaLin.Core.DSL.ViewModel.Widget.Email;
using DorvaLin.Core.DSL.ViewModel.Widget.Embedded;
using DorvaLin.Core.DSL.ViewModel.Widget.Events;
using DorvaLin.Core.DSL.ViewModel.Widget.Field;
using DorvaLin.Core.DSL.ViewModel.Widget.Field.ScriptedField;
using DorvaLin.Core.DSL.ViewModel.Widget.FieldGroup;
using DorvaLin.Core.DSL.ViewModel.Widget.Header;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.AddressImport;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.Duration;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.ImageQuality;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.ProductCatalog;
using DorvaLin.Core.DSL.ViewModel.Widget.Internal.UserSelector;
using DorvaLin.Core.DSL.ViewModel.Widget.Layout;
using DorvaLin.Core.DSL.ViewModel.Widget.Layout.Parts;
using DorvaLin.Core.DSL.ViewModel.Widget.List;
using DorvaLin.Core.DSL.ViewModel.Widget.List.DossierList;
using DorvaLin.Core.DSL.ViewModel.Widget.LinkListGroupedByRoles;
using DorvaLin.Core.DSL.ViewModel.Widget.Map;
using DorvaLin.Core.DSL.ViewModel.Widget.Metric;
using DorvaLin.Core.DSL.ViewModel.Widget.Opportunity;
using DorvaLin.Core.DSL.ViewModel.Widget.Parents;
using DorvaLin.Core.DSL.ViewModel.Widget.Permissions;
using DorvaLin.Core.DSL.ViewModel.Widget.Report;
using DorvaLin.Core.DSL.ViewModel.Widget.Search;
using DorvaLin.Core.DSL.ViewModel.Widget.Search.PicassoSearch;
using DorvaLin.Core.DSL.ViewModel.Widget.Search.SmartSearch;
using DorvaLin.Core.DSL.ViewModel.Widget.Summary;
using DorvaLin.Core.DSL.ViewModel.Widget.Summary.Badges;
using DorvaLin.Core.DSL.ViewModel.Widget.Summary.Headline;
using DorvaLin.Core.DSL.ViewModel.Widget.Summary.Progress;
using DorvaLin.Core.DSL.ViewModel.Widget.Table;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Definition;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Widget;

namespace DorvaLin.Core.DSL.ViewModel
{
   /// <summary>
   /// The type-to-view-model mapping is a protected virtual method, so a subclass can replace or
   /// extend it while keeping the recursion, initialization and custom-factory ordering in this
   /// class.
   /// </summary>
   public class WidgetViewModelFactory : IWidgetViewModelFactory
   {
      /// <summary>
      /// Passed to every created view model's InitializeConditions, so all widgets in one tree
      /// share one repository.
      /// </summary>
      private readonly IConditionHandlerRepository _conditionHandlerRepository;
      /// <summary>
      /// Handles any IFieldWidgetDefinition that none of the more specific checks before it in
      /// CreateMatchingViewModel matched.
      /// </summary>
      private readonly Framework.Widget.Field.IFieldWidgetViewModelFactory _fieldWidgetViewModelFactory;
      /// <summary>
      /// Used only for ToolbarCommandButtonDefinition, which is the one toolbar type that gets the
      /// form view model at construction.
      /// </summary>
      private readonly Widget.Header.IToolbarItemViewModelFactory _toolbarItemViewModelFactory;

      /// <summary>
      /// Stores the three collaborators as given and performs no null checks on them.
      /// </summary>
      public WidgetViewModelFactory(
         IConditionHandlerRepository conditionHandlerRepository,
         Framework.Widget.Field.IFieldWidgetViewModelFactory fieldWidgetViewModelFactory,
         Widget.Header.IToolbarItemViewModelFactory toolbarItemViewModelFactory)
      {
         _conditionHandlerRepository = conditionHandlerRepository;
         _fieldWidgetViewModelFactory = fieldWidgetViewModelFactory;
         _toolbarItemViewModelFactory = toolbarItemViewModelFactory;
      }

      /// <summary>
      /// Returns null when no creator produces a view model for the definition; callers inside this
      /// class skip such results.
      /// </summary>
      public WidgetViewModel CreateWidgetViewModel(
         IBaseWidgetDefinition widgetDefinition,
         IFormViewModel formViewModel,
         IContext context = null,
         FormState? modeOverride = null,
         ICustomWidgetFactory customWidgetFactory = null)
      {
         // Without an explicit context the form's own context is used (IWidgetViewModelFactory).
         context = context ?? formViewModel?.Context;

         // Children are built before their parent, with the same context, mode override and custom
         // factory. A mode override given at the root therefore reaches every level of the
         // subtree, however deep.
         var childViewModels = CreateChildViewModels(
            widgetDefinition,
            formViewModel,
            context,
            modeOverride,
            customWidgetFactory);

         // Picks and constructs the parent's own view model, consulting the custom factory
         // according to its precedence flag.
         var viewModel = CreateViewModel(
            widgetDefinition,
            formViewModel,
            context,
            customWidgetFactory);

         // When the parent cannot be created, the children already built for it are discarded with
         // it.
         if (viewModel == null) return null;

         // The mode is set before Initialize, so overrides of Initialize already see it.
         if (modeOverride.HasValue)
         {
            // The override replaces whatever mode the view model would otherwise have. When no
            // override is given, the property is left untouched.
            viewModel.Mode = modeOverride.Value;
         }

         // Initialize receives the definition and the form view model. Condition handlers from the
         // shared repository are attached only after that call has returned.
         viewModel.Initialize(widgetDefinition, formViewModel);
         viewModel.InitializeConditions(_conditionHandlerRepository);

         // Only view models that implement IAutoCreateChildrenWidgetViewModel receive the prebuilt
         // children; for any other view model the children built above are not attached.
         var container = viewModel as IAutoCreateChildrenWidgetViewModel;

         // SetChildren is skipped when every child definition yielded null or there were none. In
         // that case a container keeps whatever children it has after Initialize.
         if (container != null && childViewModels.Any())
         {
            container.SetChildren(childViewModels);
         }

         return viewModel;
      }

      /// <summary>
      /// Recurses through CreateWidgetViewModel for each child definition and keeps the non-null
      /// results in the order CollectChildren yields them.
      /// </summary>
      private IReadOnlyList<WidgetViewModel> CreateChildViewModels(
         IBaseWidgetDefinition parentWidgetDefinition,
         IFormViewModel formViewModel,
         IContext context,
         FormState? modeOverride,
         ICustomWidgetFactory customWidgetFactory)
      {
         // The result of CollectChildren is enumerated exactly once by the loop below.
         var childDefinitions = parentWidgetDefinition.CollectChildren();
         List<WidgetViewModel> result = null;

         foreach (var childDefinition in childDefinitions)
         {
            var viewModel = CreateWidgetViewModel(
               childDefinition,
               formViewModel,
               context,
               modeOverride,
               customWidgetFactory);

            if (viewModel != null)
            {
               // The list is allocated lazily, so a definition with no usable children allocates
               // no list.
               if (result == null)
               {
                  result = new List<WidgetViewModel>();
               }
               result.Add(viewModel);
            }
         }

         // The result is never null. For example, three child definitions where one yields null
         // give a list of two, and all three yielding null give an empty array, so the caller's
         // Any() check works without a null test.
         return result ?? ((IReadOnlyList<WidgetViewModel>)new WidgetViewModel[0]);
      }

      /// <summary>
      /// Resolution order: a custom factory with precedence is asked first, then the built-in
      /// mapping, then a custom factory without precedence. The first non-null result wins, and
      /// null is returned only when every option fails.
      /// </summary>
      private WidgetViewModel CreateViewModel(
         IBaseWidgetDefinition widgetDefinition,
         IFormViewModel formViewModel,
         IContext context,
         ICustomWidgetFactory customWidgetFactory)
      {
         // If a precedence factory's TryCreate returns false, resolution continues with the
         // built-in mapping rather than returning null.
         if (customWidgetFactory != null &&
             customWidgetFactory.HasPrecedenceOverDefaultWidgetCreation &&
             customWidgetFactory.TryCreate(widgetDefinition, formViewModel, out var viewModel))
         {
            return viewModel;
         }

         // The context is forwarded here, but only the field-definition branch of the mapping uses
         // it.
         var matchingViewModel = CreateMatchingViewModel(
            widgetDefinition,
            formViewModel,
            context);

         // A non-precedence factory is asked only when the built-in mapping found nothing. A
         // precedence factory that already failed above is not asked a second time because of the
         // negated flag.
         if (matchingViewModel == null &&
             customWidgetFactory != null &&
             !customWidgetFactory.HasPrecedenceOverDefaultWidgetCreation &&
             customWidgetFactory.TryCreate(widgetDefinition, formViewModel, out var widgetViewModel))
         {
            return widgetViewModel;
         }

         // Can be null when neither the mapping nor the custom factory produced a view model.
         return matchingViewModel;
      }

      /// <summary>
      /// Checks the definition against types one at a time, and the first match decides the view
      /// model. Because `is` also matches derived types and implemented interfaces, a definition
      /// that satisfies several checks gets the view model of the earliest one, so moving a check
      /// can change which view model a definition receives. Returns null when nothing matches.
      /// </summary>
      protected virtual WidgetViewModel CreateMatchingViewModel(
           IBaseWidgetDefinition widgetDefinition,
           IFormViewModel formViewModel,
           IContext context)
      {
         // The grouped values list interface is tested before every concrete type. Any definition
         // implementing it gets this view model regardless of the other types it may also be.
         if (widgetDefinition is IGroupedValuesListDefinition)
            return IOC.Construct<GroupedValuesListViewModel>();

         // The URL, text and tag field checks stand before the general IFieldWidgetDefinition
         // branch, so they take effect even for definitions that also implement that interface.
         if (widgetDefinition is UrlFieldWidgetDefinition)
            return IOC.Construct<Widget.Field.UrlFieldViewModel>();

         if (widgetDefinition is AssistantDefinition)
         {
            return IOC.Construct<AssistantViewModel>();
         }

         if (widgetDefinition is AssistantPageDefinition)
         {
            return IOC.Construct<AssistantPageViewModel>();
         }

         if (widgetDefinition is VerticalLayoutDefinition)
         {
            return IOC.Construct<VerticalLayoutViewModel>();
         }
         if (widgetDefinition is FieldGroupDefinition)
         {
            return IOC.Construct<FieldGroupViewModel>();
         }
         if (widgetDefinition is AppSelectorDefinition)
         {
            return IOC.Construct<AppSelectorViewModel>();
         }
         if (widgetDefinition is MapViewsListDefinition)
         {
            return IOC.Construct<MapViewsListViewModel>();
         }
         if (widgetDefinition is ViewsListDefinition)
         {
            return IOC.Construct<ViewsListViewModel>();
         }
         if (widgetDefinition is ListDefinition)
         {
            return IOC.Construct<ListViewModel>();
         }
         if (widgetDefinition is SearchListDefinition)
         {
            return IOC.Construct<SearchListViewModel>();
         }
         if (widgetDefinition is TextFieldWidgetDefinition)
         {
            return IOC.Construct<Widget.Field.TextFieldViewModel>();
         }
         if (widgetDefinition is TagSelectorWidgetDefinition)
         {
            return IOC.Construct<Widget.Tags.TagsViewModel>();
         }
         // Every field definition not caught earlier is delegated to the field factory, which also
         // receives the context, unlike the other branches.
         if (widgetDefinition is IFieldWidgetDefinition fieldDefinition)
         {
            // Without a form view model the field factory is called with FormState.Unspecified
            // instead of a null mode.
            var formState = formViewModel?.Mode ?? FormState.Unspecified;
            // Example: with no form view model the call is Create(definition,
            // FormState.Unspecified, context).
            return _fieldWidgetViewModelFactory.Create(fieldDefinition, formState, context);
         }

         if (widgetDefinition is CalendarDefinition)
         {
            return IOC.Construct<CalendarViewModel>();
         }
         if (widgetDefinition is ContactPersonsListDefinition)
         {
            return IOC.Construct<ContactPersonsListViewModel>();
         }
         if (widgetDefinition is DistributionContactListDefinition)
         {
            return IOC.Construct<DistributionContactListViewModel>();
         }
         // Two different definition types share one view model type.
         if (widgetDefinition is DocumentActionGroupDefinition || widgetDefinition is DocumentActionsDefinition)
         {
            return IOC.Construct<DocumentActionGroupViewModel>();
         }
         if (widgetDefinition is SmartSearchWidgetDefinition)
         {
            return IOC.Construct<SmartSearchViewModel>();
         }
         if (widgetDefinition is SmartSearchTableDefinition)
         {
            return IOC.Construct<SmartSearchTableViewModel>();
         }
         if (widgetDefinition is LinkListGroupedByRolesDefinition)
         {
            return IOC.Construct<LinkListGroupedByRolesViewModel>();
         }
         if (widgetDefinition is ReportViewerDefinition)
         {
            return IOC.Construct<ReportViewerViewModel>();
         }
         if (widgetDefinition is ZLayoutDefinition)
         {
            return IOC.Construct<ZLayoutViewModel>();
         }
         if (widgetDefinition is FrameLayoutDefinition)
         {
            return IOC.Construct<FrameLayoutViewModel>();
         }
         if (widgetDefinition is LabelDefinition)
         {
            return IOC.Construct<LabelViewModel>();
         }
         if (widgetDefinition is EmailAttachmentListDefinition)
         {
            return IOC.Construct<EmailAttachmentListViewModel>();
         }
         // Address dossier lists and embedded lists are both mapped to EmbeddedListViewModel.
         if (widgetDefinition is AddressDossierListDefinition)
         {
            return IOC.Construct<EmbeddedListViewModel>();
         }
         if (widgetDefinition is EmbeddedListDefinition)
         {
            return IOC.Construct<EmbeddedListViewModel>();
         }
         if (widgetDefinition is TableDefinition)
         {
            return IOC.Construct<TableViewModel>();
         }
         if (widgetDefinition is DefaultHeaderDefinition)
         {
            return IOC.Construct<DefaultHeaderViewModel>();
         }
         if (widgetDefinition is ConfigurableFormHeaderDefinition)
         {
            return IOC.Construct<FormHeaderViewModel>();
         }
         if (widgetDefinition is TitleDefinition)
         {
            return IOC.Construct<TitleViewModel>();
         }
         if (widgetDefinition is ToolbarDefinition)
         {
            return IOC.Construct<ToolbarViewModel>();
         }
         if (widgetDefinition is ToolbarItemListDefinition)
         {
            return IOC.Construct<ToolbarItemListViewModel>();
         }
         // Command buttons are built by the toolbar item factory with the form view model rather
         // than through IOC. This check precedes the ToolbarCommandItemDefinition check.
         if (widgetDefinition is ToolbarCommandButtonDefinition commandButtonDefinition)
         {
            return _toolbarItemViewModelFactory.CreateCommandButton(formViewModel, commandButtonDefinition);
         }
         if (widgetDefinition is ToolbarCommandItemDefinition)
         {
            return IOC.Construct<ToolbarCommandItemViewModel>();
         }
         if (widgetDefinition is CockpitDefinition)
         {
            return IOC.Construct<CockpitViewModel>();
         }
         if (widgetDefinition is CockpitGroupDefinition)
         {
            return IOC.Construct<CockpitGroupViewModel>();
         }
         // Plain groups are tested after both cockpit definitions, so cockpit definitions that
         // also match GroupDefinition still get their cockpit view models.
         if (widgetDefinition is GroupDefinition)
         {
            return IOC.Construct<GroupViewModel>();
         }
         if (widgetDefinition is BusinessCardDefinition)
         {
            return IOC.Construct<BusinessCardViewModel>();
         }
         if (widgetDefinition is PermissionsDefinition)
         {
            return IOC.Construct<PermissionsViewModel>();
         }
         if (widgetDefinition is UserSelectorDefiniton)
         {
            return IOC.Construct<UserSelectorViewModel>();
         }
         if (widgetDefinition is DurationEditDefiniton)
         {
            return IOC.Construct<DurationEditViewModel>();
         }
         if (widgetDefinition is AddressBlockDefinition)
         {
            return IOC.Construct<AddressBlockViewModel>();
         }
         if (widgetDefinition is SurveyViewDefinition)
         {
            return IOC.Construct<SurveyHtmlFrameViewModel>();
         }
         if (widgetDefinition is MapHtmlFrameDefinition)
         {
            return IOC.Construct<MapHtmlFrameViewModel>();
         }
         // MapDefinition is tested after MapHtmlFrameDefinition, so the HTML-frame map keeps its
         // own view model even if it also matches MapDefinition.
         if (widgetDefinition is MapDefinition)
         {
            return IOC.Construct<MapWithContactsListViewModel>();
         }
         if (widgetDefinition is ResourceHtmlViewerDefinition)
         {
            return IOC.Construct<ResourceHtmlViewerViewModel>();
         }
         if (widgetDefinition is AddressImportControlsDefinition)
         {
            return IOC.Construct<AddressImportControlsViewModel>();
         }
         // The general HTML frame check comes after the survey, map, resource viewer and address
         // import checks, so those keep their own view models if they also match it.
         if (widgetDefinition is HtmlFrameDefinition)
         {
            return IOC.Construct<HtmlFrameViewModel>();
         }
         if (widgetDefinition is OpportunityPositionsListDefinition)
         {
            return IOC.Construct<OpportunityPositionListViewModel>();
         }
         if (widgetDefinition is ReceiptPositionsListDefinition)
         {
            return IOC.Construct<ReceiptPositionListViewModel>();
         }
         // A composite cockpit section matches only when its main object type equals the
         // APPOINTMENT name. Sections for other object types continue down the chain and, unless a
         // later check matches, end in null.
         if (widgetDefinition is CompositeCockpitSectionDefinition dynamicSectionDefinition &&
             dynamicSectionDefinition.MainObjectTypeName.Equals((LorleRix.DomainEntity.ObjectTypeName)"APPOINTMENT"))
         {
            return IOC.Construct<AppointmentAndAttachedPartsCockpitSectionWidgetViewModel>();
         }

         // Like the grouped values list at the top, this branch tests an interface rather than a
         // concrete definition type.
         if (widgetDefinition is IGroupedValuesChartDefinition)
            return IOC.Construct<GroupedValuesChartViewModel>();

         if (widgetDefinition is SearchFieldWidgetDefinition)
         {
            return IOC.Construct<Widget.Search.SearchField.SearchFieldViewModel>();
         }
         // Scripted fields are split further by their output type rather than by their definition
         // type.
         if (widgetDefinition is ScriptedFieldWidgetDefinition scriptedFieldWidgetDefinition)
         {
            return CreateScriptedFieldViewModel(scriptedFieldWidgetDefinition);
         }
         if (widgetDefinition is PartsDefinition)
         {
            return IOC.Construct<PartsViewModel>();
         }
         if (widgetDefinition is PartDefinition)
         {
            return IOC.Construct<PartViewModel>();
         }
         if (widgetDefinition is MessageBlockDefinition)
         {
            return IOC.Construct<MessageBlockViewModel>();
         }


         if (widgetDefinition is PrimaryLinkedParentsListDefinition)
         {
            return IOC.Construct<PrimaryLinkedParentsListViewModel>();
         }
         if (widgetDefinition is LinkHierarchyDefinition)
         {
            return IOC.Construct<LinkHierarchyViewModel>();
         }
         if (widgetDefinition is HorizontalLayoutDefinition)
         {
            return IOC.Construct<HorizontalLayoutViewModel>();
         }
         if (widgetDefinition is WebAppFrameDefinition)
         {
            return IOC.Construct<WebAppFrameViewModel>();
         }
         if (widgetDefinition is WebWidgetDefinition)
         {
            return IOC.Construct<WebWidgetViewModel>();
         }
         if (widgetDefinition is SuggestedRecordsDefinition)
         {
            return IOC.Construct<SuggestedRecordsViewModel>();
         }
         if (widgetDefinition is PicassoSearchLayoutDefinition)
         {
            return IOC.Construct<PicassoSearchLayoutViewModel>();
         }
         if (widgetDefinition is ImageQualityDefinition)
         {
            return IOC.Construct<ImageQualityFieldViewModel>();
         }
         if (widgetDefinition is ProductCatalogListDefinition)
         {
            return IOC.Construct<ProductCatalogListViewModel>();
         }
         if (widgetDefinition is IDistributionListDefinition)
         {
            return IOC.Construct<DistributionListViewModel>();
         }
         if (widgetDefinition is RecordSummaryDefinition)
         {
            return IOC.Construct<RecordSummaryViewModel>();
         }
         if (widgetDefinition is LayoutColumnDefinition)
         {
            return IOC.Construct<LayoutColumnViewModel>();
         }
         if (widgetDefinition is WatchSimulatorDefinition)
         {
            return IOC.Construct<WatchSimulatorViewModel>();
         }
         // This is the general command button, separate from the toolbar command button handled by
         // the toolbar item factory above.
         if (widgetDefinition is CommandButtonDefinition)
         {
            return IOC.Construct<CommandButtonViewModel>();
         }
         if (widgetDefinition is IMetricDefinition)
         {
            return IOC.Construct<MetricViewModel>();
         }
         if (widgetDefinition is ComponentSwitcherDefinition)
         {
            return IOC.Construct<ComponentSwitcherViewModel>();
         }
         if (widgetDefinition is HeadlineDefinition)
         {
            return IOC.Construct<HeadlineViewModel>();
         }
         if (widgetDefinition is ISmartSearchFieldDefinition)
         {
            return IOC.Construct<SmartSearchFieldViewModel>();
         }
         if (widgetDefinition is IAppLauncherDefinition)
         {
            return IOC.Construct<AppLauncherViewModel>();
         }
         if (widgetDefinition is OnlineMeetingFieldWidgetDefinition)
         {
            return IOC.Construct<OnlineMeetingViewModel>();
         }
         if (widgetDefinition is BadgeDefinition)
         {
            return IOC.Construct<BadgeViewModel>();
         }
         if (widgetDefinition is FieldBadgeDefinition)
         {
            return IOC.Construct<FieldBadgeViewModel>();
         }
         if (widgetDefinition is ImageFieldDefinition)
         {
            return IOC.Construct<ImageFieldViewModel>();
         }
         if (widgetDefinition is ContactImageDefinition)
         {
            return IOC.Construct<ContactImageViewModel>();
         }
         if (widgetDefinition is AddressActionsDefinition)
         {
            return IOC.Construct<AddressActionsViewModel>();
         }
         if (widgetDefinition is IScriptedProgressDefinition)
         {
            return IOC.Construct<ScriptedProgressViewModel>();
         }
         if (widgetDefinition is IGroupedRegistrationListDefinition)
         {
            return IOC.Construct<GroupedRegistrationListViewModel>();
         }
         if (widgetDefinition is IDossierListDefinition)
         {
            return IOC.Construct<DossierListViewModel>();
         }
         if (widgetDefinition is RegisteredAppointmentsSelectorDefinition)
         {
            return IOC.Construct<RegisteredAppointmentsSelectorViewModel>();
         }
         // A null result here lets CreateViewModel fall back to a custom factory that lacks
         // precedence.
         return null;
      }

      /// <summary>
      /// Maps the output type to a scripted view model. Date and DateTime share one view model, and
      /// any output type without a case here falls through to the string view model.
      /// </summary>
      private WidgetViewModel CreateScriptedFieldViewModel(ScriptedFieldWidgetDefinition scriptedFieldWidgetDefinition)
      {
         switch (scriptedFieldWidgetDefinition.OutputType)
         {
            // Example: an output type of Date returns ScriptedDateTimeFieldViewModel, the same
            // view model as DateTime.
            case ScriptedFieldOutputType.Date:
            case ScriptedFieldOutputType.DateTime:
               return IOC.Construct<ScriptedDateTimeFieldViewModel>();
            case ScriptedFieldOutputType.Link:
               return IOC.Construct<ScriptedUrlFieldViewModel>();
            case ScriptedFieldOutputType.Number:
               return IOC.Construct<ScriptedNumberFieldViewModel>();
            case ScriptedFieldOutputType.Currency:
               return IOC.Construct<ScriptedCurrencyFieldViewModel>();
            case ScriptedFieldOutputType.Formatted:
               return IOC.Construct<ScriptedFormattedFieldViewModel>();
         }

         // Reached for every output type without a case above, so this method never returns null.
         return IOC.Construct<ScriptedStringFieldViewModel>();
      }
   }
}
