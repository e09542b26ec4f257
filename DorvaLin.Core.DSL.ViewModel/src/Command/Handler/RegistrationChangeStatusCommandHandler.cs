/*
 * Lets the user change the state of an event registration from a popup list. ExecuteAsync checks
 * the server connection and reads the allowed registration states from the event registration type
 * definition. It turns each state into a button in a command list, which is shown as a popup with
 * a close button. Tapping a button later runs ChangeStateAsync, which sends that state's database
 * value to the backend under a progress indicator and then reloads the source form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Widget.Definition.Abstract;
using DorvaLin.Core.DSL.ViewModel.Command.ExecutionContext;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Parameter;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Layout.Popup.Button;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Widget.Command;
using DorvaLin.Core.Framework.Widget.Header;
using LorleRix.Backend;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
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

        public RegistrationChangeStatusCommandHandler(IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IPopupViewModelFactory popupViewModelFactory, IWindowManager windowManager, IBackend backend, IFeatureSet featureSet, IDeviceInfoProvider deviceInfoProvider)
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
            // Feature gate: while registration editing is unavailable the command is
            // NotExecutable, and otherwise the base class decides.
            if (!_featureSet.EventRegistrationEditing.IsAvailable)
            {
                return CommandCanExecuteState.NotExecutable;
            }

            return base.CanExecute();
        }

        public override async Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = default)
        {
            if (!_deviceInfoProvider.ConnectionToTheServerAvailable)
            {
                // The server itself must be reachable, not just some network, because the state
                // change is a backend call.
                await _windowManager.ShowDialogAsync(Strings.ErrorTitle, Strings.ErrorMessageRequireInternetConnection);
                return CommandResult.Failure;
            }

            var registrationStatePossibleValues = GetRegistrationStatePossibleValues();
            // A missing definition, a missing state field or an empty value list all end here with
            // Failure and no message.
            if (registrationStatePossibleValues == null || !registrationStatePossibleValues.Any())
            {
                return CommandResult.Failure;
            }

            var commandListViewModel = new CommandListViewModel();
            var toolbarButtonViewModels = CreateCommandItems(registrationStatePossibleValues, cancellationToken);
            commandListViewModel.SetCommands(toolbarButtonViewModels);
            // Guards against a command list left empty after SetCommands, so an empty popup is not
            // shown.
            if (!commandListViewModel.Commands.Any())
            {
                return CommandResult.Failure;
            }

            var popupViewModel = _popupViewModelFactory.CreateFromWidget(commandListViewModel, null, Strings.DialogOverflowMenuTitle,
                new PopupButtonViewModel[]
                {
                    new PopupCloseButtonViewModel()
                });

            // Success is returned as soon as the popup is shown; the state changes later, and only
            // if the user taps a button.
            _windowManager.ShowPopup(popupViewModel);

            return CommandResult.Success;
        }

        private SelectionValueListFieldType.IPossibleValueCollection GetRegistrationStatePossibleValues()
        {
            // The extra null check covers a lookup that reports success but yields a null
            // definition.
            if (!_objectTypeDefinitionRepository.TryGetObjectTypeDefinition(ObjectTypeNames.EventRegistration,
                out var eventRegistrationObjectTypeDefinition) || eventRegistrationObjectTypeDefinition == null)
            {
                return null;
            }

            // The null-conditional turns a null field entry into null, which ExecuteAsync treats
            // as failure.
            return eventRegistrationObjectTypeDefinition.Fields[FieldNames.EventRegistration.RegistrationState]?.PossibleValues;
        }

        private IReadOnlyList<CustomToolbarButtonViewModel> CreateCommandItems(SelectionValueListFieldType.IPossibleValueCollection registrationStatePossibleValues, CancellationToken cancellationToken)
        {
            // One button per possible value, labelled with its display value; for example, three
            // states give three buttons. The token passed to ExecuteAsync is captured here and
            // used when a button is tapped later.
            return registrationStatePossibleValues.Select(possibleValue => new CustomToolbarButtonViewModel(ButtonStyle.Default, possibleValue.GetDisplayValue<string>(), null,
                new AsyncCommand(() => ChangeStateAsync(possibleValue, cancellationToken)))).ToArray();
        }

        private async Task ChangeStateAsync(SelectionValueListFieldType.IPossibleValue selectedPossibleValue, CancellationToken cancellationToken)
        {
            // Read again at tap time; without a core data object the tap does nothing.
            if (!ExecutionContext.TryGetSourceObject(out ICoreDataObject sourceObject))
            {
                return;
            }
            await ExecutionContext.ExecuteWithProgressAsync(async () =>
            {
                try
                {
                    // The backend receives the record's GGUID and the state's database value, not
                    // the display label shown on the button.
                    await _backend.SetEventRegistrationState(sourceObject.GGUID, selectedPossibleValue.GetDatabaseValue<string>(), cancellationToken);
                }
                catch
                {
                    // Any exception, cancellation included, is reported as an unknown error and
                    // skips the form reload below.
                    await _windowManager.ShowDialogAsync(Strings.ErrorTitle, Strings.ErrorMessageUnknownError);
                    return;
                }

                // The form reloads only after a successful backend call, so it shows the new
                // state.
                await ExecutionContext.SourceForm.ReloadAsync();
            });
        }
    }
}
