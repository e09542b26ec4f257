/*
 * Shared flow for commands that create a new opportunity position and open it for editing.
 * CanExecute and ExecuteAsync require the source object to be an opportunity whose positions are
 * editable. CanExecute also hides the command on read-mode forms where the ExtendedPositionList
 * widget is shown and change handlers react to "positions". ExecuteAsync refuses to run offline
 * unless offline editing is both available and enabled as a feature. It then asks the subclass for
 * a new position, makes sure it is an editing object and navigates the source form to the
 * subclass's intent in Edit state.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model.Form.Event;
using DorvaLin.Core.DSL.Model.Widget.Definition.Embedded;
using DorvaLin.Core.DSL.Model.Widget.Property;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Widget;
using LorleRix.DomainEntity;
using FormMode = DorvaLin.Core.DSL.Model.Form.FormState;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.Opportunity
{
    /// <summary>
    /// Subclasses provide CreateNewPosition and PositionEditIntentId. The private protected
    /// constructor limits subclassing to derived classes in the same assembly.
    /// </summary>
    public abstract class NewOpportunityPositionCommandHandlerBase : CommandHandler
    {
        #region Fields

        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly IFeatureSet _featureSet;
        private readonly IAvailabilitySet _availabilitySet;
        private readonly IContextItemFactory _contextItemFactory;
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
        private readonly IDialogManager _dialogManager;

        #endregion

        #region Constructors

        /// <Inheritdoc />
        private protected NewOpportunityPositionCommandHandlerBase(IFeatureSet featureSet,
                                                                   IAvailabilitySet availabilitySet, IDialogManager dialogManager,
                                                                   IDeviceInfoProvider deviceInfoProvider,
                                                                   IContextItemFactory contextItemFactory,
                                                                   ICoreDataObjectFactory coreDataObjectFactory)
        {
            _deviceInfoProvider = deviceInfoProvider;
            _featureSet = featureSet;
            _availabilitySet = availabilitySet;
            _contextItemFactory = contextItemFactory;
            _coreDataObjectFactory = coreDataObjectFactory;
            _dialogManager = dialogManager;
        }

        #endregion

        #region Properties

        /// <Inheritdoc />
        protected abstract string PositionEditIntentId { get; }

        #endregion

        #region Methods

        /// <Inheritdoc />
        public override CommandCanExecuteState CanExecute()
        {
            // Unlike the catalog command, this gate has no availability check. The ObjectTypeName
            // check comes first because PositionsEditable does not check the type itself.
            if (!ExecutionContext.TryGetSourceObject<ICoreDataObject>(out var coreDataObject) ||
                coreDataObject.ObjectTypeName != ObjectTypeNames.Opportunity ||
                !PositionsEditable(coreDataObject) ||
                OnNewPositionWidgetWithFormEventsInReadMode())
            {
                return CommandCanExecuteState.NotExecutable;
            }

            return CommandCanExecuteState.Executable;
        }

        /// <summary>
        /// Returns true only for a read-mode form whose source widget shows the
        /// ExtendedPositionList widget and whose change handlers take the "positions" context item
        /// as an argument. If any of these is missing, the result is false.
        /// </summary>
        private bool OnNewPositionWidgetWithFormEventsInReadMode()
        {
            var sourceForm = ExecutionContext.SourceForm;

            if (sourceForm == null || sourceForm.Mode != FormMode.Read)
            {
                return false;
            }

            // All is true for an empty child list, so a widget without web widget children ends
            // here with false.
            if (!ExecutionContext.TryGetSourceObject<IChildOwnerWidgetViewModel>(out var widgetViewModel) ||
                widgetViewModel.Children.Select(viewModel => viewModel.BaseDefinition).OfType<IWebWidgetDefinition>()
                    .All(definition => definition.WidgetId != "ExtendedPositionList"))
            {
                return false;
            }

            // A missing form definition or missing events fall back to an empty list, so no
            // handler matches.
            var events = sourceForm?.Definition?.Events?.GetEventHandlers(FormEventType.Change)
                         ?? Enumerable.Empty<FormEventHandlerDefinition>();

            bool IsPositionArgument(FormChangeEventArgument argument)
            {
                if (argument.Type != FormChangeEventArgumentType.ContextItem)
                {
                    return false;
                }

                // A null ContextItem casts to null, and the comparison with "positions" then gives
                // false.
                var contextItemArgument = (ContextItemProperty) argument.ContextItem;
                return string.Equals(contextItemArgument?.ContextItemName, "positions");
            }

            return events.OfType<FormChangeEventHandlerDefinition>().Any(handler => handler.Arguments.Any(IsPositionArgument));
        }

        /// <Inheritdoc />
        public override async Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = new CancellationToken())
        {
            // Repeats the CanExecute checks except the read-mode form-event check.
            if (!ExecutionContext.TryGetSourceObject<ICoreDataObject>(out var opportunityCoreDataObject) ||
                opportunityCoreDataObject.ObjectTypeName != ObjectTypeNames.Opportunity ||
                !PositionsEditable(opportunityCoreDataObject))
            {
                return CommandResult.Failure;
            }

            // The check applies only without a server connection. Offline, both
            // OfflineEditAvailable and the OpportunityPositionOfflineEdit feature must be true.
            // For example, when offline edit is available but the feature is off, the error dialog
            // is shown and the command fails; when online, both flags are ignored.
            if (!_deviceInfoProvider.ConnectionToTheServerAvailable &&
                (!_availabilitySet.OfflineEditAvailable || !_featureSet.OpportunityPositionOfflineEdit.IsAvailable))
            {
                // The dialog is awaited, so the Failure result is returned only after the user has
                // dismissed it.
                await _dialogManager.ShowDialogAsync(Strings.ErrorTitle, Strings.ErrorMessageRequireInternetConnection);
                return CommandResult.Failure;
            }

            var newOpportunityPosition = CreateNewPosition(opportunityCoreDataObject);

            if (!newOpportunityPosition.IsEditingObject)
            {
                // A position that is not already an editing object is replaced by an editing
                // clone, so the edit form always works on an editable instance.
                newOpportunityPosition = _coreDataObjectFactory.CloneDependentForEditing(newOpportunityPosition);
            }

            // The position is wrapped in a context item so that it reaches the target form through
            // navigation.
            var dataObjectContextItem = _contextItemFactory.CreateDataObjectContextItem(newOpportunityPosition);
            // Edit state is passed explicitly, so the new position opens editable whatever mode
            // the source form is in.
            ExecutionContext.SourceForm.Navigate(new Model.Widget.Property.IntentProperty(PositionEditIntentId, Model.Form.FormState.Edit), dataObjectContextItem);

            return CommandResult.Success;
        }

        /// <summary>
        /// Checks only CPQ status and the position-display lock; callers check the object type
        /// before calling this.
        /// </summary>
        private bool PositionsEditable(ICoreDataObject coreDataObject)
        {
            return !Data.Util.OpportunityUtils.IsCpqOpportunity(coreDataObject) &&
                   !Data.Util.OpportunityUtils.PositionDisplayLocked(coreDataObject);
        }

        /// <summary>
        /// Creates a new position on the given <paramref name="coreDataObject"/>.
        /// The position will then be shown as new position through <see cref="PositionEditIntentId"/>.
        /// </summary>
        /// <param name="coreDataObject">The opportunity core data object to create the position for.</param>
        /// <returns>The created position core data object instance.</returns>
        protected abstract IDependentCoreDataObject CreateNewPosition(ICoreDataObject coreDataObject);

        #endregion
    }
}
