/*
 * Turns a widget definition into the display model type that should render it, leaving creation of
 * that type to the caller. Resolve tests the definition against a long chain of type checks, where
 * the first match wins and anything unmatched, including null, yields null. Only a scripted field
 * definition is passed on to ResolveScriptedField, which picks a model from the script's output
 * type, so the same definition type can map to different display models. The class holds no
 * fields, so with this class's code a given definition always resolves to the same type. A
 * subclass that overrides Resolve must call base.Resolve to keep these mappings, the scripted
 * field handling included.
 */
namespace DorvaLin.Core.DSL.ViewModel
{
    using System;

    using Model.Widget.Definition;
    using Model.Widget.Definition.Appselection;
    using Model.Widget.Definition.BusinessCard;
    using Model.Widget.Definition.Buttons;
    using Model.Widget.Definition.Calendar;
    using Model.Widget.Definition.Chart;
    using Model.Widget.Definition.Cockpit;
    using Model.Widget.Definition.ContactPersons;
    using Model.Widget.Definition.Distribution;
    using Model.Widget.Definition.Document;
    using Model.Widget.Definition.Email;
    using Model.Widget.Definition.Embedded;
    using Model.Widget.Definition.Events;
    using Model.Widget.Definition.Field;
    using Model.Widget.Definition.FieldBlock;
    using Model.Widget.Definition.FieldGroup;
    using Model.Widget.Definition.Group;
    using Model.Widget.Definition.Header;
    using Model.Widget.Definition.Internal;
    using Model.Widget.Definition.Internal.Duration;
    using Model.Widget.Definition.Internal.ProductCatalog;
    using Model.Widget.Definition.Layout;
    using Model.Widget.Definition.List;
    using Model.Widget.Definition.Map;
    using Model.Widget.Definition.Metric;
    using Model.Widget.Definition.Opportunity;
    using Model.Widget.Definition.Parents;
    using Model.Widget.Definition.Permissions;
    using Model.Widget.Definition.PicassoSearch;
    using Model.Widget.Definition.Report;
    using Model.Widget.Definition.SearchField;
    using Model.Widget.Definition.SmartSearch;
    using Model.Widget.Definition.Summary;

    using Widget.Address;
    using Widget.Address.AddressActions;
    using Widget.Appselection;
    using Widget.BusinessCard;
    using Widget.Buttons;
    using Widget.Calendar;
    using Widget.Chart;
    using Widget.Cockpit;
    using Widget.ContactPersonList;
    using Widget.Distribution;
    using Widget.Document;
    using Widget.Email;
    using Widget.Embedded;
    using Widget.Events;
    using Widget.Field;
    using Widget.Field.ScriptedField;
    using Widget.FieldBlock;
    using Widget.FieldGroup;
    using Widget.Header;
    using Widget.Internal;
    using Widget.Internal.AddressImport;
    using Widget.Internal.Duration;
    using Widget.Internal.ImageQuality;
    using Widget.Internal.ProductCatalog;
    using Widget.Layout;
    using Widget.Layout.Parts;
    using Widget.LinkListGroupedByRoles;
    using Widget.List;
    using Widget.List.DossierList;
    using Widget.Map;
    using Widget.Metric;
    using Widget.Opportunity;
    using Widget.Parents;
    using Widget.Permissions;
    using Widget.Report;
    using Widget.Search;
    using Widget.Search.PicassoSearch;
    using Widget.Search.SearchField;
    using Widget.Search.SmartSearch;
    using Widget.Summary;
    using Widget.Summary.Badges;
    using Widget.Summary.Headline;
    using Widget.Summary.Progress;
    using Widget.Table;
    using Widget.Tags;

    /// <summary>
    /// Maps each widget definition to the display model type that renders it. Instantiating the
    /// returned type is left to the caller.
    /// </summary>
    public class WidgetViewModelTypeResolver : Framework.Widget.IWidgetViewModelTypeResolver
    {
        /// <summary>
        /// Virtual, so a subclass can add mappings or replace them, for example by handling extra
        /// kinds and then falling back to base.Resolve.
        /// </summary>
        public virtual Type Resolve(IBaseWidgetDefinition widgetDefinition)
        {
            // The type tests run top to bottom and the first match wins. A definition that derives
            // from another listed definition must therefore be tested before its base. Otherwise
            // it is caught by the base test and gets the base's display model; for instance, if
            // MapViewsListDefinition derives from ViewsListDefinition, moving it below that test
            // would give it ViewsListViewModel. Keep this order in mind when inserting a new kind.
            // Both DocumentActionGroupDefinition and DocumentActionsDefinition map to
            // DocumentActionGroupViewModel. ScriptedFieldWidgetDefinition is the only kind whose
            // result depends on the definition's data rather than its type alone. A null
            // definition fails every `is` test and falls through to null. Any kind not listed also
            // returns null, so callers must handle a null type.
            return
                widgetDefinition is LicencesHtmlFrameDefinition
                ? typeof(LicenseHtmlViewModel)
                : widgetDefinition is GroupedValuesListDefinition
                    ? typeof(GroupedValuesListViewModel)
                    : widgetDefinition is AssistantDefinition
                        ? typeof(AssistantViewModel)
                        : widgetDefinition is AssistantPageDefinition
                            ? typeof(AssistantPageViewModel)
                            : widgetDefinition is VerticalLayoutDefinition
                                ? typeof(VerticalLayoutViewModel)
                                : widgetDefinition is FieldGroupDefinition
                                    ? typeof(FieldGroupViewModel)
                                    : widgetDefinition is AppSelectorDefinition
                                        ? typeof(AppSelectorViewModel)
                                        : widgetDefinition is MapViewsListDefinition
                                            ? typeof(MapViewsListViewModel)
                                            : widgetDefinition is ViewsListDefinition
                                                ? typeof(ViewsListViewModel)
                                                : widgetDefinition is ListDefinition
                                                    ? typeof(ListViewModel)
                                                    : widgetDefinition is SearchListDefinition
                                                        ? typeof(SearchListViewModel)
                                                        : widgetDefinition is TagSelectorWidgetDefinition
                                                            ? typeof(TagsViewModel)
                                                            : widgetDefinition is CalendarDefinition
                                                                ? typeof(CalendarViewModel)
                                                                : widgetDefinition is ContactPersonsListDefinition
                                                                    ? typeof(ContactPersonsListViewModel)
                                                                    : widgetDefinition
                                                                          is DistributionContactListDefinition
                                                                        ? typeof(DistributionContactListViewModel)
                                                                        : widgetDefinition
                                                                                  is DocumentActionGroupDefinition
                                                                              || widgetDefinition
                                                                                  is DocumentActionsDefinition
                                                            ? typeof(DocumentActionGroupViewModel)
                                                                    : widgetDefinition
                                                                          is SmartSearchWidgetDefinition
                                                                        ? typeof(SmartSearchViewModel)
                                                                        : widgetDefinition
                                                                              is SmartSearchTableDefinition
                                                                            ? typeof(SmartSearchTableViewModel)
                                                                            : widgetDefinition
                                                                                  is
                                                                                  LinkListGroupedByRolesDefinition
                                                                                ? typeof(
                                                                                    LinkListGroupedByRolesViewModel)
                                                                                : widgetDefinition
                                                                                      is ReportViewerDefinition
                                                                                    ? typeof(ReportViewerViewModel)
                                                                                    : widgetDefinition
                                                                                          is ZLayoutDefinition
                                                                                        ? typeof(ZLayoutViewModel)
                                                                                        : widgetDefinition
                                                                                              is
                                                                                              FrameLayoutDefinition
                                                                                            ? typeof(
                                                                                                FrameLayoutViewModel)
                                                                                            : widgetDefinition
                                                                                                  is LabelDefinition
                                                                                                ? typeof(LabelViewModel)
                                                                                                : widgetDefinition
                                                                                                      is
                                                                                                      EmailAttachmentListDefinition
                                                                                                    ? typeof(
                                                                                                        EmailAttachmentListViewModel)
                                                                                                    : widgetDefinition
                                                                                                          is
                                                                                                          EmbeddedListDefinition
                                                                                                        ? typeof(
                                                                                                            EmbeddedListViewModel)
                                                                                                        : widgetDefinition
                                                                                                              is
                                                                                                              TableDefinition
                                                                                                            ? typeof(
                                                                                                                TableViewModel)
                                                                                                            : widgetDefinition
                                                                                                                  is
                                                                                                                  DefaultHeaderDefinition
                                                                                                                ? typeof(
                                                                                                                    DefaultHeaderViewModel)
                                                                                                                : widgetDefinition
                                                                                                                      is
                                                                                                                      ConfigurableFormHeaderDefinition
                                                                                                                    ? typeof(
                                                                                                                        FormHeaderViewModel)
                                                                                                                    : widgetDefinition
                                                                                                                          is TitleDefinition
                                                                                                                        ? typeof(TitleViewModel)
                                                                                                                        : widgetDefinition
                                                                                                                              is ToolbarDefinition
                                                                                                                            ? typeof(ToolbarViewModel)
                                                                                                                            :
                                                                                                                            widgetDefinition
                                                                                                                                is
                                                                                                                                ToolbarItemListDefinition
                                                                                                                                ? typeof(
                                                                                                                                    ToolbarItemListViewModel)
                                                                                                                                : widgetDefinition
                                                                                                                                      is
                                                                                                                                      ToolbarCommandButtonDefinition
                                                                                                                                    ? typeof(
                                                                                                                                        ToolbarCommandButtonViewModel)
                                                                                                                                    : widgetDefinition
                                                                                                                                          is
                                                                                                                                          ToolbarCommandItemDefinition
                                                                                                                                        ? typeof(
                                                                                                                                            ToolbarCommandItemViewModel)
                                                                                                                                        : widgetDefinition
                                                                                                                                              is
                                                                                                                                              CockpitDefinition
                                                                                                                                            ? typeof(
                                                                                                                                                CockpitViewModel)
                                                                                                                                            : widgetDefinition
                                                                                                                                                  is
                                                                                                                                                  CockpitGroupDefinition
                                                                                                                                                ? typeof(
                                                                                                                                                    CockpitGroupViewModel)
                                                                                                                                                : widgetDefinition
                                                                                                                                                      is
                                                                                                                                                      GroupDefinition
                                                                                                                                                    ? typeof
                                                                                                                                                          (GroupViewModel)
                                                                                                                                                    :
                                                                                                                                                    widgetDefinition
                                                                                                                                                        is
                                                                                                                                                        BusinessCardDefinition
                                                                                                                                                      ? typeof
                                                                                                                                                            (BusinessCardViewModel)
                                                                                                                                                      :
                                                                                                                                                      widgetDefinition
                                                                                                                                                          is
                                                                                                                                                          PermissionsDefinition
                                                                                                                                                        ? typeof
                                                                                                                                                              (PermissionsViewModel)
                                                                                                                                                        :
                                                                                                                                                        widgetDefinition
                                                                                                                                                            is
                                                                                                                                                            DurationEditDefiniton
                                                                                                                                                          ? typeof
                                                                                                                                                                (DurationEditViewModel)
                                                                                                                                                          :
                                                                                                                                                          widgetDefinition
                                                                                                                                                              is
                                                                                                                                                              AddressBlockDefinition
                                                                                                                                                            ? typeof
                                                                                                                                                                  (AddressBlockViewModel)
                                                                                                                                                            :
                                                                                                                                                            widgetDefinition
                                                                                                                                                                is
                                                                                                                                                                SurveyViewDefinition
                                                                                                                                                              ? typeof
                                                                                                                                                                    (SurveyHtmlFrameViewModel)
                                                                                                                                                              :
                                                                                                                                                              widgetDefinition
                                                                                                                                                                  is
                                                                                                                                                                  MapHtmlFrameDefinition
                                                                                                                                                                ? typeof
                                                                                                                                                                      (MapHtmlFrameViewModel)
                                                                                                                                                                :
                                                                                                                                                                widgetDefinition
                                                                                                                                                                    is
                                                                                                                                                                    MapDefinition
                                                                                                                                                                  ? typeof
                                                                                                                                                                        (MapWithContactsListViewModel
                                                                                                                                                                            )
                                                                                                                                                                  :
                                                                                                                                                                  widgetDefinition
                                                                                                                                                                      is
                                                                                                                                                                      ResourceHtmlViewerDefinition
                                                                                                                                                                    ? typeof
                                                                                                                                                                          (ResourceHtmlViewerViewModel)
                                                                                                                                                                    :
                                                                                                                                                                    widgetDefinition
                                                                                                                                                                        is
                                                                                                                                                                        AddressImportControlsDefinition
                                                                                                                                                                      ? typeof
                                                                                                                                                                            (AddressImportControlsViewModel)
                                                                                                                                                                      :
                                                                                                                                                                      widgetDefinition
                                                                                                                                                                          is
                                                                                                                                                                          HtmlFrameDefinition
                                                                                                                                                                        ? typeof
                                                                                                                                                                              (HtmlFrameViewModel)
                                                                                                                                                                        :
                                                                                                                                                                        widgetDefinition
                                                                                                                                                                            is
                                                                                                                                                                            OpportunityPositionsListDefinition
                                                                                                                                                                          ? typeof
                                                                                                                                                                                (OpportunityPositionListViewModel)
                                                                                                                                                                          :
                                                                                                                                                                          widgetDefinition
                                                                                                                                                                              is
                                                                                                                                                                              ReceiptPositionsListDefinition
                                                                                                                                                                            ? typeof(ReceiptPositionListViewModel)
                                                                                                                                                                            :
                                                                                                                                                                            widgetDefinition
                                                                                                                                                                                is
                                                                                                                                                                                AppointmentCockpitSectionDefinition
                                                                                                                                                                              ? typeof
                                                                                                                                                                                    (AppointmentAndAttachedPartsCockpitSectionWidgetViewModel
                                                                                                                                                                                        )
                                                                                                                                                                              :
                                                                                                                                                                              widgetDefinition
                                                                                                                                                                                  is
                                                                                                                                                                                  GroupedValuesChartDefinition
                                                                                                                                                                                ? typeof
                                                                                                                                                                                      (GroupedValuesChartViewModel
                                                                                                                                                                                          )
                                                                                                                                                                                :
                                                                                                                                                                                widgetDefinition
                                                                                                                                                                                    is
                                                                                                                                                                                    SearchFieldWidgetDefinition
                                                                                                                                                                                  ? typeof
                                                                                                                                                                                        (SearchFieldViewModel
                                                                                                                                                                                            )
                                                                                                                                                                                  :
                                                                                                                                                                                  widgetDefinition
                       is ScriptedFieldWidgetDefinition scriptedFieldDefinition
                              ? ResolveScriptedField(scriptedFieldDefinition)
                              : widgetDefinition is PartsDefinition
                                  ? typeof(PartsViewModel)
                                  : widgetDefinition is PartDefinition
                                      ? typeof(PartViewModel)
                                      : widgetDefinition is MessageBlockDefinition
                                          ? typeof(MessageBlockViewModel)
                                          : widgetDefinition is PrimaryLinkedParentsListDefinition
                                              ? typeof(PrimaryLinkedParentsListViewModel)
                                              : widgetDefinition is LinkHierarchyDefinition
                                                  ? typeof(LinkHierarchyViewModel)
                                                  : widgetDefinition is HorizontalLayoutDefinition
                                                      ? typeof(HorizontalLayoutViewModel)
                                                      : widgetDefinition is WebAppFrameDefinition
                                                          ? typeof(WebAppFrameViewModel)
                                                          : widgetDefinition is WebWidgetDefinition
                                                              ? typeof(WebWidgetViewModel)
                                                              : widgetDefinition is SuggestedRecordsDefinition
                                                                  ? typeof(SuggestedRecordsViewModel)
                                                                  : widgetDefinition is PicassoSearchLayoutDefinition
                                                                      ? typeof(PicassoSearchLayoutViewModel)
                                                                      : widgetDefinition is ImageQualityDefinition
                                                                          ? typeof(ImageQualityFieldViewModel)
                                                                          : widgetDefinition
                                                                                is ProductCatalogListDefinition
                                                                              ? typeof(ProductCatalogListViewModel)
                                                                              : widgetDefinition
                                                                                    is DistributionListDefinition
                                                                                  ? typeof(
                                                                                      DistributionListViewModel)
                                                                                  : widgetDefinition
                                                                                      is RecordSummaryDefinition
                                                                                    ? typeof(RecordSummaryViewModel)
                                                                                    : widgetDefinition
                                                                                          is LayoutColumnDefinition
                                                                                        ? typeof(LayoutColumnViewModel)
                                                                                        : widgetDefinition
                                                                                              is WatchSimulatorDefinition
                                                                                            ? typeof(
                                                                                                WatchSimulatorViewModel)
                                                                                            :
                                                                                            widgetDefinition
                                                                                                is CommandButtonDefinition
                                                                                                ? typeof(
                                                                                                    CommandButtonViewModel)
                                                                                                : widgetDefinition
                                                                                                      is MetricDefinition
                                                                                                    ? typeof(
                                                                                                        MetricViewModel)
                                                                                                    : widgetDefinition
                                                                                                          is
                                                                                                          ComponentSwitcherDefinition
                                                                                                        ? typeof(
                                                                                                            ComponentSwitcherViewModel)
                                                                                                        : widgetDefinition
                                                                                                              is
                                                                                                              HeadlineDefinition
                                                                                                            ? typeof(
                                                                                                                HeadlineViewModel)
                                                                                                            : widgetDefinition
                                                                                                                  is
                                                                                                                  SmartSearchFieldDefinition
                                                                                                                ? typeof(
                                                                                                                    SmartSearchFieldViewModel)
                                                                                                                : widgetDefinition
                                                                                                                      is
                                                                                                                      AppLauncherDefinition
                                                                                                                    ? typeof(
                                                                                                                        AppLauncherViewModel)
                                                                                                                    : widgetDefinition
                                                                                                                          is
                                                                                                                          OnlineMeetingFieldWidgetDefinition
                                                                                                                        ? typeof(OnlineMeetingViewModel
                                                                                                                            )
                                                                                                                        :
                                                                                                                        widgetDefinition
                                                                                                                            is
                                                                                                                            BadgeDefinition
                                                                                                                          ? typeof(
                                                                                                                              BadgeViewModel)
                                                                                                                          : widgetDefinition
                                                                                                                                is FieldBadgeDefinition
                                                                                                                              ? typeof(FieldBadgeViewModel)
                                                                                                                                  : widgetDefinition is ImageFieldDefinition
                                                                                                                                      ? typeof(ImageFieldViewModel)
                                                                                                                                      : widgetDefinition
                                                                                                                                            is ContactImageDefinition
                                                                                                                                          ? typeof(ContactImageViewModel)
                                                                                                                                          : widgetDefinition
                                                                                                                                                is AddressActionsDefinition
                                                                                                                                              ? typeof(
                                                                                                                                                  AddressActionsViewModel)
                                                                                                                                              : widgetDefinition
                                                                                                                                                    is
                                                                                                                                                    ScriptedProgressDefinition
                                                                                                                                                  ? typeof(
                                                                                                                                                        ScriptedProgressViewModel)
                                                                                                                                                  :
                                                                                                                                                  widgetDefinition
                                                                                                                                                      is
                                                                                                                                                      GroupedRegistrationListDefinition
                                                                                                                                                    ? typeof(
                                                                                                                                                        GroupedRegistrationListViewModel
                                                                                                                                                        )
                                                                                                                                                    :
                                                                                                                                                    widgetDefinition
                                                                                                                                                        is
                                                                                                                                                        DossierListDefinition
                                                                                                                                                      ? typeof
                                                                                                                                                            (DossierListViewModel)
                                                                                                                                                      :
                                                                                                                                                      widgetDefinition
                                                                                                                                                          is
                                                                                                                                                          RegisteredAppointmentsSelectorDefinition
                                                                                                                                                        ? typeof
                                                                                                                                                              (RegisteredAppointmentsSelectorViewModel
                                                                                                                                                                  )
                                                                                                                                                        :
                                                                                                                                                        widgetDefinition
                                                                                                                                                            is
                                                                                                                                                            OpportunityPositionGroupSelectorDefinition
                                                                                                                                                          ? typeof
                                                                                                                                                                (OpportunityPositionGroupSelectorViewModel
                                                                                                                                                                    )
                                                                                                                                                          :
                                                                                                                                                          widgetDefinition
                                                                                                                                                              is
                                                                                                                                                              PopupButtonDefinition
                                                                                                                                                            ? typeof
                                                                                                                                                                  (PopupButtonViewModel)
                                                                                                                                                            :
                                                                                                                                                            widgetDefinition
                                                                                                                                                                is
                                                                                                                                                                FieldBlockDefinition
                                                                                                                                                              ? typeof
                                                                                                                                                                    (FieldBlockViewModel)
                                                                                                                                                              :
                                                                                                                                                              widgetDefinition
                                                                                                                                                                  is
                                                                                                                                                                  FieldBlockGroupDefinition
                                                                                                                                                                ? typeof
                                                                                                                                                                      (FieldBlockGroupViewModel
                                                                                                                                                                          )
                                                                                                                                                                :
                                                                                                                                                                widgetDefinition
                                                                                                                                                                    is
                                                                                                                                                                    FieldRowDefinition
                                                                                                                                                                  ? typeof
                                                                                                                                                                        (FieldRowViewModel)
                                                                                                                                                                  : null;
        }

        /// <summary>
        /// Chooses the scripted field display model from the script's declared output type rather
        /// than from the definition type.
        /// </summary>
        private Type ResolveScriptedField(ScriptedFieldWidgetDefinition scriptedFieldDefinition)
        {
            // The switch reads OutputType once and maps it to a type, so the scripted field branch
            // of Resolve depends on data rather than on the definition's class. Resolve calls this
            // only through the pattern variable of a successful type test, so the argument is
            // never null on that path. The method is private, so a subclass cannot call it
            // directly. A subclass that overrides Resolve without calling base.Resolve gives up
            // this mapping and must provide its own.
            switch (scriptedFieldDefinition.OutputType)
            {
                // Plain and relative date-time outputs share one display model.
                case ScriptedFieldOutputType.DateTime:
                // The two labels are stacked on one section and share its return. For example,
                // both OutputType DateTime and OutputType DateTimeWithRelative yield
                // ScriptedDateTimeFieldViewModel. The returned type alone therefore does not show
                // which of the two was set.
                case ScriptedFieldOutputType.DateTimeWithRelative:
                    // Every section ends in its own return, so none needs a break; C# would reject
                    // a non-empty section that ran on into the next label.
                    return typeof(ScriptedDateTimeFieldViewModel);
                // Url output gets its own model instead of going to default, so a URL result is
                // not handled like plain text.
                case ScriptedFieldOutputType.Url:
                    // Only the type is returned; nothing here checks or reads the script's value.
                    return
                        typeof(
                            ScriptedUrlFieldViewModel);
                // Number and Currency are separate cases with separate models, so a numeric script
                // result is not presented as currency unless its OutputType says Currency.
                case ScriptedFieldOutputType.Number:
                    // For example, OutputType Number resolves to ScriptedNumberFieldViewModel, and
                    // Resolve hands that type straight back to its caller.
                    return
                        typeof(
                            ScriptedNumberFieldViewModel);
                // Currency is matched separately from Number; the two do not share a section the
                // way the two date-time values do.
                case ScriptedFieldOutputType.Currency:
                    // The section returns at once, so the cases after it are not consulted.
                    return
                        typeof(
                            ScriptedCurrencyFieldViewModel);
                // Formatted is the last output type with its own model; any output type not listed
                // above it reaches default.
                case ScriptedFieldOutputType.Formatted:
                    // The return ends the method for Formatted, so default is reached only when no
                    // earlier label matched.
                    return
                        typeof(
                            ScriptedFormattedFieldViewModel);
                // Every output type without its own case, including String and any undefined enum
                // value, is shown as a string field. A new output type therefore renders as text
                // until a case is added for it.
                default:
                    // Because default always returns a type, this method never returns null. A
                    // definition that passes the ScriptedFieldWidgetDefinition test in Resolve
                    // therefore always gets a non-null type, unlike unlisted definition kinds,
                    // which fall through the chain to null.
                    return
                        typeof(
                            ScriptedStringFieldViewModel);
            }
        }
    }
}
