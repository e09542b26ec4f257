/*
 * Lets the user change an event registration's state through a popup of choices. CanExecute hides
 * the command unless the event registration editing feature is available. ExecuteAsync checks the
 * server connection and reads the registration-state field's possible values from the event
 * registration type definition. It then shows a popup with one button per value. Nothing is
 * changed until a button is tapped: ChangeStateAsync sends the chosen value for the current source
 * object to the backend and reloads the source form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Command.ExecutionContext;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Layout.Popup.Button;
using DorvaLin.Core.Framework.Widget.Command;
using DorvaLin.Core.Framework.Widget.Header;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;
using Strings = DorvaLin.Core.Base.Resource.Strings.Strings;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.Event
{
    /// <summary>
    /// Binds this handler to the command id below, so dispatching that id reaches this class.
    /// </summary>
    [HandlerForCommand(CommandId)]
    public class RegistrationChangeStatusCommandHandler : CommandHandler
    {
        public const string CommandId = "dorvalin.internal.ChangeRegistrationStatus";

        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;
        private readonly IPopupViewModelFactory _popupViewModelFactory;
        private readonly IWindowManager _windowManager;
        private readonly IBackend _backend;
        private readonly IFeatureSet _featureSet;
        private readonly IDeviceInfoProvider _deviceInfoProvider;

        public RegistrationChangeStatusCommandHandler(IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IPopupViewModelFactory popupViewModelFactory,
            IWindowManager windowManager,
            IBackend backend,
            IFeatureSet featureSet,
            IDeviceInfoProvider deviceInfoProvider)
        {
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _popupViewModelFactory = popupViewModelFactory;
            _windowManager = windowManager;
            _backend = backend;
            _featureSet = featureSet;
            _deviceInfoProvider = deviceInfoProvider;
        }

        public override CommandCanExecuteState CanExecute()
        {
            // A missing feature makes the command not executable at all; otherwise the base class
            // decides.
            if (!_featureSet.EventRegistrationEditing.IsAvailable)
            {
                return CommandCanExecuteState.NotExecutable;
            }

            return base.CanExecute();
        }

        /// <summary>
        /// Success only means the popup was shown; the state change happens later in
        /// ChangeStateAsync, whose outcome is not reported here.
        /// </summary>
        public override async Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = default)
        {
            try
            {
                // Checked before anything else because the change is a backend call; without a
                // connection the user sees an error dialog instead of a list of choices.
                if (!_deviceInfoProvider.ConnectionToTheServerAvailable)
                {
                    await _windowManager.ShowDialogAsync(Strings.ErrorTitle, Strings.ErrorMessageRequireInternetConnection)
                        .ConfigureAwait(false);
                    return CommandResult.Failure;
                }

                var possibleValues = GetRegistrationStatePossibleValues();
                // A missing type definition, missing field or empty value list all end here as
                // Failure without any message.
                if (possibleValues == null || !possibleValues.Any())
                {
                    return CommandResult.Failure;
                }

                var commandsViewModel = new CommandListViewModel(CreateCommandItems(possibleValues, cancellationToken));
                // Guards against showing an empty popup.
                if (!commandsViewModel.Commands.Any())
                {
                    return CommandResult.Failure;
                }

                // Only the close button is added; picking a value is done through the list
                // buttons.
                var popupViewModel = _popupViewModelFactory.CreateFromWidget(commandsViewModel,
                    contentWidgetDefinition: null,
                    title: Strings.DialogOverflowMenuTitle,
                    buttons: new[] { new DialogPopupCloseButton() });

                _windowManager.ShowPopup(popupViewModel);

                return CommandResult.Success;
            }
            catch (Exception)
            {
                return CommandResult.Failure;
            }
        }

        private IPossibleValueCollection GetRegistrationStatePossibleValues()
        {
            // Returns null when the event registration type is unknown, which ExecuteAsync treats
            // as no values.
            if (!_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(ObjectTypeNames.EventRegistration,
                    out var registrationObjectTypeDefinition))
            {
                return null;
            }

            // The null-conditional steps also yield null when the field or its possible values are
            // absent.
            return registrationObjectTypeDefinition?.Fields[FieldNames.EventRegistration.RegistrationState]?.PossibleValues;
        }

        private IReadOnlyList<CustomToolbarButtonViewModel> CreateCommandItems(IPossibleValueCollection registrationStatePossibleValues,
            CancellationToken cancellationToken)
        {
            // One caption-only button per possible value, labelled with its display value. Each button
            // captures its own value and the token, and sends the database value when tapped.
            // ToArray builds the list once, so the popup never re-enumerates the collection.
            return registrationStatePossibleValues.Select(possibleValue =>
                new CustomToolbarButtonViewModel(DSL.Model.Widget.Definition.Abstract.ButtonStyle.CAPTION,
                    possibleValue.GetDisplayValue<string>(),
                    null,
                    new AsyncCommand(() => ChangeStateAsync(possibleValue, cancellationToken)))).ToArray();
        }

        /// <summary>
        /// Runs when a popup button is tapped, with the value that button captured.
        /// </summary>
        private async Task ChangeStateAsync(IPossibleValue selectedPossibleValue, CancellationToken cancellationToken)
        {
            try
            {
                // Without a source object there is no registration to update, so the tap does
                // nothing.
                if (!ExecutionContext.TryGetSourceObject(out ICoreXrmObject sourceObject))
                {
                    return;
                }

                await ExecutionContext.ExecuteWithProgressAsync(async () =>
                    {
                        try
                        {
                            // Uses the object's GGUID and the value's database form, not the
                            // display text shown on the button, with the token passed to
                            // ExecuteAsync.
                            await _backend.SetEventRegistrationState(sourceObject.GGUID,
                                    selectedPossibleValue.GetDatabaseValue<string>(),
                                    cancellationToken)
                                .ConfigureAwait(false);
                        }
                        catch
                        {
                            // Backend failures are reported with a generic error dialog.
                            await _windowManager.ShowDialogAsync(Strings.ErrorTitle, Strings.ErrorMessageUnknownError)
                                .ConfigureAwait(false);

                            // Returning here skips the reload, so the form keeps showing the old
                            // state after a failed change.
                            return;
                        }

                        // Reloads the form only after a successful change, so it shows the new
                        // state.
                        await ExecutionContext.SourceForm.ReloadAsync().ConfigureAwait(false);
                    })
                    .ConfigureAwait(false);
            }
            catch (Exception)
            { }
        }
    }
}
