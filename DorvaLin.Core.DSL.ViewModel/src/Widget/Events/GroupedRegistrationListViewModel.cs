/*
 * Builds an event-registration list widget whose items are the registrations linked to the
 * incoming context's primary object, grouped by their registration-state field. LoadInitialAsync
 * first checks that the event-registration type, its registration-state field and that field's
 * possible values all exist. It then builds a private context that holds the primary item and a
 * mass-data item under CONTEXT_ITEM_NAME. It adds one inlined GroupedValuesListViewModel that
 * reads that item and loads it. ApplyContext, OnShownAgain and OnUnload all work on this private
 * context instead of the one passed in, and do nothing when it was never created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Context;
using DorvaLin.Core.DSL.Model.Context.Item;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Widget.Definition.Events;
using DorvaLin.Core.DSL.Model.Widget.Definition.List;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Container;
using DorvaLin.Core.DSL.ViewModel.Data.Evaluators.GroupedValue;
using DorvaLin.Core.DSL.ViewModel.Widget.List;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Scripting;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Events
{
  public class GroupedRegistrationListViewModel :
    CompositeWidgetViewModel<IGroupedRegistrationListDefinition>, IInlinedChildOwnerWidgetViewModel
  {
    /// <summary>
    /// The grouped list's DataSource and the entry that TryCreateCustomContext adds to the private
    /// context both use this name, so the list finds its data only while the two stay equal.
    /// </summary>
    private const string CONTEXT_ITEM_NAME = "grouped-registrations";

    // will run a MassData query on this context on initial load
    private readonly IContextFactory _contextFactory;

    /// <summary>
    /// Builds the mass-data context item that queries the linked registrations.
    /// </summary>
    private readonly IContextItemFactory _contextItemFactory;
    /// <summary>
    /// Supplies the event-registration type and its fields; if either is missing, LoadInitialAsync
    /// builds nothing.
    /// </summary>
    private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
    private readonly IMainThreadDispatcher _mainThreadDispatcher;

    // we need to create a new evaluator for each instance of the view model, because the context is different, and in turn the evaluator will create new item view models for each instance, so that there is no risk of having e.g. actions involving the same item view model for both lists (registrations held at first list are the same as those registered at second for instance)
    private readonly IGroupedWidgetValueEvaluatorFactory _groupedWidgetValueEvaluatorFactory;

    /// <summary>
    /// The widget is visible only while this token's condition, GetVisible, holds; it must be
    /// reevaluated after the child list is added.
    /// </summary>
    private readonly IConditionToken _visibilityToken;
    /// <summary>
    /// Stays null until TryCreateCustomContext succeeds; every later override checks it before use.
    /// </summary>
    private IContext _customContext;

    public GroupedRegistrationListViewModel(IContextFactory contextFactory,
                                            IContextItemFactory contextItemFactory,
                                            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
                                            IMainThreadDispatcher mainThreadDispatcher,
                                            IGroupedWidgetValueEvaluatorFactory groupedWidgetValueEvaluatorFactory)
    {
      _contextFactory = contextFactory;
      _contextItemFactory = contextItemFactory;
      _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
      _mainThreadDispatcher = mainThreadDispatcher;
      _groupedWidgetValueEvaluatorFactory = groupedWidgetValueEvaluatorFactory;
      _visibilityToken = VisibilityAggregator.AddConditionFunc(GetVisible, false);
    }

    /// <summary>
    /// Visibility depends only on whether any child widget exists. A null Children counts as none.
    /// </summary>
    private bool GetVisible()
    {
      var children = Children;
      return children?.Any() ?? false;
    }

    /// <summary>
    /// When any check in the condition fails, the method adds no child, skips the base load and
    /// leaves _customContext as it was.
    /// </summary>
    public override async Task LoadInitialAsync(IContext context)
    {
      if (TryGetEventRegistrationType(out var objectTypeDefinition) &&
          TryGetRegistrationStateField(objectTypeDefinition, out var fieldDefinition) &&
          fieldDefinition.PossibleValues != null &&
          TryCreateCustomContext(context, objectTypeDefinition.ObjectType, out _customContext))
      {
        // The private context's sub-tracker is registered before loading, so the owning form's
        // progress tracking covers the registration query; OnUnload removes it again.
        OwnerForm.ProgressTracker.RegisterSubTracker(_customContext.ProgressTracker);

        // The list copies the caption and the visibility, enablement, read-only, focus and
        // entry-action settings from this widget's definition. It reads its values from the
        // private context item and groups them by the registration-state field.
        var groupedValuesListDefinition = new GroupedValuesListDefinition
                                            {
                                              Caption = Definition.Caption,
                                              DataSource = new GroupedValueProperty(CONTEXT_ITEM_NAME),
                                              Visibility = Definition.Visibility,
                                              Enablement = Definition.Enablement,
                                              ReadOnly = Definition.ReadOnly,
                                              Focus = Definition.Focus,
                                              EntryAction = Definition.EntryAction,
                                              InputField = new FieldProperty(FieldNames.EventRegistration.RegistrationState),
                                              AutoHide = AutoHideMode.ENABLED
                                            };

        // A new evaluator factory wrapper is built per instance, so each list gets evaluators and
        // item view models tied to its own context.
        var groupedValuesListViewModel = new GroupedValuesListViewModel(_mainThreadDispatcher,
                                                                        new GroupedRegistrationListValueEvaluatorFactory(_groupedWidgetValueEvaluatorFactory),
                                                                        new GroupedRegistrationListItemsViewModelFactory());
        // The child must be added before the base load so that it is loaded along with the rest.
        AddChildWidget(groupedValuesListViewModel, groupedValuesListDefinition, OwnerForm);

        // The private context is loaded first, and the base load is then given that context
        // instead of the incoming one. Visibility is reevaluated only after the child exists.
        await _customContext.LoadInitialAsync().ConfigureAwait(false);
        await base.LoadInitialAsync(_customContext).ConfigureAwait(false);
        _visibilityToken.Reevaluate();
      }
    }

    private bool TryGetEventRegistrationType(out IObjectTypeDefinition objectTypeDefinition)
    {
      return _objectTypeDefinitionRepository.TryGetObjectTypeDefinition(ObjectTypeNames.EventRegistration,
                                                                        out objectTypeDefinition);
    }

    /// <summary>
    /// Looks the field up by name in the type's field dictionary and returns false when it is
    /// absent.
    /// </summary>
    private bool TryGetRegistrationStateField(IObjectTypeDefinition objectTypeDefinition,
                                              out FieldDefinition fieldDefinition)
    {
      return objectTypeDefinition.Fields.TryGetValue(FieldNames.EventRegistration.RegistrationState,
                                                     out fieldDefinition);
    }

    /// <summary>
    /// Adapts the generic grouped-list evaluator factory so that it always produces the
    /// registration-list evaluator.
    /// </summary>
    private class GroupedRegistrationListValueEvaluatorFactory : IGroupedValuesListValueEvaluatorFactory
    {
      private readonly IGroupedWidgetValueEvaluatorFactory _groupedWidgetValueEvaluatorFactory;

      public GroupedRegistrationListValueEvaluatorFactory(IGroupedWidgetValueEvaluatorFactory groupedWidgetValueEvaluatorFactory)
      {
        _groupedWidgetValueEvaluatorFactory = groupedWidgetValueEvaluatorFactory;
      }

      /// <summary>
      /// The script context provider is not used; only the context and the list definition are
      /// passed on.
      /// </summary>
      public IGroupedWidgetValueEvaluator Create(IContext context, ScriptContextProvider scriptContextProvider, IGroupedValuesListDefinition groupedValuesListDefinition)
      {
        return _groupedWidgetValueEvaluatorFactory.CreateRegistrationListEvaluator(context, groupedValuesListDefinition);
      }
    }

    /// <summary>
    /// Turns grouped values into list items and adds state icons only when the counts match.
    /// </summary>
    private class GroupedRegistrationListItemsViewModelFactory : IGroupedValuesListItemsViewModelFactory
    {
      public IReadOnlyList<GroupedValuesListItemViewModel> Create(IReadOnlyList<IGroupedWidgetValue> groupedWidgetValues)
      {
        // Icons are assigned by position only when there are exactly as many groups as icon names.
        // For example, 7 groups get Icons[0] to Icons[6], while 6 or 8 groups get no icons at all.
        var setIcon = groupedWidgetValues.Count == Icons.Length;
        return groupedWidgetValues.Select((groupedWidgetValue, index) => CreateItemViewModel(groupedWidgetValue, setIcon ? Icons[index] : null))
                                  .ToArray();
      }

      /// <summary>
      /// The flag after the color is true only for a non-empty formatted value. An image is loaded
      /// only for a non-empty icon name, otherwise the item has none.
      /// </summary>
      private GroupedValuesListItemViewModel CreateItemViewModel(IGroupedWidgetValue groupedWidgetValue, string iconName)
      {
        return new GroupedValuesListItemViewModel(groupedWidgetValue,
                                                  groupedWidgetValue.GroupName,
                                                  groupedWidgetValue.FormattedValue,
                                                  groupedWidgetValue.Color,
                                                  !string.IsNullOrEmpty(groupedWidgetValue.FormattedValue),
                                                  !string.IsNullOrEmpty(iconName) ? CrossImage.FromResource(iconName) : null,
                                                  true);
      }

      private static readonly string[] Icons = new[]
                                                   {
                                                     "item_eventregistration_all",
                                                     "item_eventregistration_open",
                                                     "item_eventregistration_confirmed",
                                                     "item_eventregistration_waitlist",
                                                     "item_eventregistration_refused",
                                                     "item_eventregistration_canceled",
                                                     "item_eventregistration_canceled_and_confirmed"
                                                   };
    }

    /// <summary>
    /// Fails without building anything if the incoming context has no primary item with a data
    /// object or no primary name.
    /// </summary>
    private bool TryCreateCustomContext(IContext context, ObjectType eventRegistrationType, out IContext customContext)
    {
      customContext = null;
      if (!context.TryGetPrimary(out IContextItemWithDataObject primaryContextItem) ||
          !context.TryGetPrimaryName(out var primaryContextItemName))
        return false;

      // Links the primary object's type to the registration type and queries all registrations
      // accessible through the team filter for that type.
      var definition = new LinkMassDataContextItemDefinition
                         {
                           SourceContextItemName = primaryContextItemName,
                           SourceObjectType = primaryContextItem.ObjectType,
                           TargetObjectType = eventRegistrationType,
                           Attributes = new[] {"EV_REGISTRATION"},
                           Query = new ContextItemQueryDefinition(null, null, TeamFilter.CreateAllAccessible(eventRegistrationType.Name))
                         };
      var contextItem = _contextItemFactory.CreateContextItem<IMassDataContextItemWithAggregation>(definition, null);

      // LoadInitialAsync passes _customContext itself as the out argument, so this assignment to
      // the field also fills customContext. The result is true when the factory returns a context.
      _customContext = _contextFactory.CreateContext(new ContextEntry(primaryContextItemName, primaryContextItem, true, null),
                                                     new ContextEntry(CONTEXT_ITEM_NAME, contextItem, false, null));
      return _customContext != null;
    }

    /// <summary>
    /// Ignores the given context and reapplies the private one; it does nothing when loading never
    /// created it.
    /// </summary>
    public override async Task ApplyContext(IContext context)
    {
      if (_customContext != null)
        await base.ApplyContext(_customContext).ConfigureAwait(false);
    }

    public override void OnShownAgain()
    {
      base.OnShownAgain();

      // don't auto-refresh after every step, its annoying and sometimes change context items, which triggers scripts...
      if (_customContext != null)
        _customContext.CheckForChangesAsync().Forget();
    }

    /// <summary>
    /// The sub-tracker is unregistered and the private context unloaded before the base unload.
    /// OwnerForm is null-checked here, while LoadInitialAsync does not check it.
    /// </summary>
    public override void OnUnload()
    {
      if (_customContext != null)
      {
        OwnerForm?.ProgressTracker.UnregisterSubTracker(_customContext.ProgressTracker);
        _customContext.OnUnload();
      }

      base.OnUnload();
    }
  }
}
