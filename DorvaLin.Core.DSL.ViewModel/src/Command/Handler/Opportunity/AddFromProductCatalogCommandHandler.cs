/*
 * Opens an overlay popup with the product catalog for an opportunity record, from which positions
 * are added. CanExecute and ExecuteAsync share the same gate: the product catalog must be
 * available, and the source object must be an opportunity that is not a CPQ opportunity and whose
 * position display is not locked. CanExecute also hides the command when a read-mode form shows
 * the ExtendedPositionList widget and has change handlers bound to the "positions" context item.
 * ExecuteAsync passes the injected services and the opportunity into a catalog form content, wraps
 * it in an overlay popup and shows it without waiting for it to close.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Form.Event;
using DorvaLin.Core.DSL.Model.Widget.Definition.Embedded;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.DSL.ViewModel.Data.DependentObjects;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form.Custom;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup.Custom;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Storage.Common.Backend;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using FormMode = DorvaLin.Core.DSL.Model.Form.FormState;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.Opportunity
{
    [HandlerForCommand("smartdesign.opportunity.add_from_product_catalog")]
    public class AddFromProductCatalogCommandHandler : CommandHandler
    {
        #region Fields

        /// <summary>
        /// Only _availabilitySet and _customPopupFactory are used by the handler itself; the other
        /// eight services are handed unchanged to the catalog form content built in
        /// CreateProductCatalogPopup.
        /// </summary>
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IBackend _backend;
        private readonly ILocalBackend _localBackend;
        private readonly IAvailabilitySet _availabilitySet;
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
        private readonly ICustomPopupFactory _customPopupFactory;
        private readonly IOpportunityPositionHelper _opportunityPositionHelper;
        private readonly IDataObjectRepository _dataObjectRepository;
        private readonly IWindowManager _windowManager;
        private readonly IMainThreadDispatcher _mainThreadDispatcher;

        #endregion

        #region Constructors

        /// <Inheritdoc />
        public AddFromProductCatalogCommandHandler(IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IBackend backend, ILocalBackend localBackend, IAvailabilitySet availabilitySet, ICoreDataObjectFactory coreDataObjectFactory, ICustomPopupFactory customPopupFactory, IOpportunityPositionHelper opportunityPositionHelper, IDataObjectRepository dataObjectRepository, IWindowManager windowManager, IMainThreadDispatcher mainThreadDispatcher)
        {
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _backend = backend;
            _localBackend = localBackend;
            _availabilitySet = availabilitySet;
            _coreDataObjectFactory = coreDataObjectFactory;
            _customPopupFactory = customPopupFactory;
            _opportunityPositionHelper = opportunityPositionHelper;
            _dataObjectRepository = dataObjectRepository;
            _windowManager = windowManager;
            _mainThreadDispatcher = mainThreadDispatcher;
        }

        #endregion

        #region Methods

        /// <Inheritdoc />
        public override CommandCanExecuteState CanExecute()
        {
            // Checked first, so the command is disabled without looking at the execution context
            // at all when the catalog is unavailable.
            if (!_availabilitySet.IsProductCatalogAvailable)
            {
                return CommandCanExecuteState.NotExecutable;
            }

            // The conditions short-circuit from left to right. The opportunity checks run only
            // when the source is a core data object, and the form-event scan runs only for an
            // editable opportunity.
            if (!ExecutionContext.TryGetSourceObject<ICoreDataObject>(out var coreDataObject) ||
                !IsOpportunityWithPositionEditingEnabled(coreDataObject) ||
                OnNewPositionWidgetWithFormEventsInReadMode())
            {
                return CommandCanExecuteState.NotExecutable;
            }

            return CommandCanExecuteState.Executable;
        }

        /// <summary>
        /// Returns true only when all three hold: the source form is in read mode, the source
        /// widget has a child whose web widget definition is "ExtendedPositionList", and some
        /// change handler of the form takes the "positions" context item as an argument. For
        /// example, a read-mode form with that widget but no change handlers yields false, so the
        /// command stays enabled.
        /// </summary>
        private bool OnNewPositionWidgetWithFormEventsInReadMode()
        {
            var sourceForm = ExecutionContext.SourceForm;

            if (sourceForm == null || sourceForm.Mode != FormMode.Read)
            {
                return false;
            }

            // All is true for an empty sequence. A widget without children, or without web widget
            // children, therefore counts as not hosting the list and leads to false here.
            if (!ExecutionContext.TryGetSourceObject<IChildOwnerWidgetViewModel>(out var widgetViewModel) ||
                widgetViewModel.Children.Select(viewModel => viewModel.BaseDefinition).OfType<IWebWidgetDefinition>()
                    .All(definition => definition.WidgetId != "ExtendedPositionList"))
            {
                return false;
            }

            // If the form has no definition or no events, the fallback yields an empty handler
            // list, and the final Any then returns false.
            var events = sourceForm?.Definition?.Events?.GetEventHandlers(FormEventType.Change)
                         ?? Enumerable.Empty<FormEventHandlerDefinition>();

            // Matches only arguments of type ContextItem whose context item name equals
            // "positions" exactly, since string.Equals on two strings compares ordinally and
            // case-sensitively.
            bool IsPositionArgument(FormChangeEventArgument argument)
            {
                if (argument.Type != FormChangeEventArgumentType.ContextItem)
                {
                    return false;
                }

                // A null ContextItem casts to null, and the null-conditional access then compares
                // null with "positions", which gives false.
                var contextItemArgument = (ContextItemProperty) argument.ContextItem;
                return string.Equals(contextItemArgument?.ContextItemName, "positions");
            }

            // OfType drops handler definitions of other kinds. The result is true as soon as one
            // change handler has one matching argument.
            return events.OfType<FormChangeEventHandlerDefinition>().Any(handler => handler.Arguments.Any(IsPositionArgument));
        }

        /// <inheritdoc />
        public override Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = new CancellationToken())
        {
            // Repeats the availability and opportunity checks from CanExecute, but not the
            // read-mode form-event check, and reports Failure when any of them fails.
            if (!_availabilitySet.IsProductCatalogAvailable ||
                !ExecutionContext.TryGetSourceObject<ICoreDataObject>(out var opportunityCoreDataObject) ||
                !IsOpportunityWithPositionEditingEnabled(opportunityCoreDataObject))
            {
                return Task.FromResult(CommandResult.Failure);
            }

            // The popup gets the opportunity itself, so positions picked in the catalog are tied
            // to this record.
            var productCatalogPopup = CreateProductCatalogPopup(opportunityCoreDataObject);
            // Show is not awaited. The Success result below means the popup was opened, not that
            // any position was added.
            productCatalogPopup.Show();

            return Task.FromResult(CommandResult.Success);
        }

        /// <summary>
        /// The type check comes first, so the OpportunityUtils checks run only on opportunity
        /// objects.
        /// </summary>
        private bool IsOpportunityWithPositionEditingEnabled(ICoreDataObject coreDataObject)
        {
            return coreDataObject.ObjectTypeName == ObjectTypeNames.Opportunity &&
                   !Data.Util.OpportunityUtils.IsCpqOpportunity(coreDataObject) &&
                   !Data.Util.OpportunityUtils.PositionDisplayLocked(coreDataObject);
        }

        /// <summary>
        /// The catalog form content is built fresh on each execution from the shared services plus
        /// the current opportunity, then wrapped by the popup factory as an overlay.
        /// </summary>
        private ICustomPopup CreateProductCatalogPopup(ICoreDataObject opportunityCoreDataObject)
        {
            var customFormContent = new Widget.Internal.ProductCatalog.ProductCatalogCustomFormContent(_objectTypeDefinitionRepository,
                                                                                                       _backend,
                                                                                                       _localBackend,
                                                                                                       _coreDataObjectFactory,
                                                                                                       _opportunityPositionHelper,
                                                                                                       _dataObjectRepository,
                                                                                                       _windowManager,
                                                                                                       _mainThreadDispatcher,
                                                                                                       opportunityCoreDataObject);

            return _customPopupFactory.CreateOverlayPopup(customFormContent);
        }

        #endregion
    }
}
