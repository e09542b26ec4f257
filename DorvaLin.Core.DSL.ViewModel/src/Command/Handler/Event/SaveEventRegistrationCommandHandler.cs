/*
 * Saves an event registration through the general save handler, adding two extra checks and one
 * extra step after the save. The command is offered only when the event registration editing
 * feature is available, and it runs only while the server can be reached. After a successful save,
 * it refreshes the registered appointments widget if the form has one. It then sends the chosen
 * registration state to the backend before the base post-save handling runs.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.DSL.ViewModel.Form;
using DorvaLin.Core.DSL.ViewModel.Service.AddressDuplicateCheck;
using DorvaLin.Core.DSL.ViewModel.Widget.Events;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.ValueType;
using DorvaLin.Core.Framework.Layout;
using LorleRix.Backend;
using LorleRix.Backend.Server;
using LorleRix.DomainEntity;
using Strings = DorvaLin.Core.Base.Resource.Strings.Strings;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.Event
{
    [HandlerForCommand("smartdesign.registration.saveRegistration")]
    public class SaveEventRegistrationCommandHandler : SaveChangesCommandHandler
    {
        private readonly IWindowManager _windowManager;
        private readonly IBackend _backend;
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly IFeatureSet _featureSet;

        /// <summary>
        /// The services are also kept in this class's own fields so the overrides below can use
        /// them.
        /// </summary>
        public SaveEventRegistrationCommandHandler(IWindowManager windowManager, IDataObjectRepository dataObjectRepository, IBackend backend, IDeviceInfoProvider deviceInfoProvider, IAddressDuplicateCheckHandler addressDuplicateCheckHandler, IFeatureSet featureSet)
            : base(windowManager, dataObjectRepository, backend, addressDuplicateCheckHandler, featureSet)
        {
            _windowManager = windowManager;
            _backend = backend;
            _deviceInfoProvider = deviceInfoProvider;
            _featureSet = featureSet;
        }

        public override CommandCanExecuteState CanExecute()
        {
            // If the feature is unavailable, the command is not executable, whatever the base
            // class would report.
            return _featureSet.EventRegistrationEditing.IsAvailable ? base.CanExecute() : CommandCanExecuteState.NotExecutable;
        }

        public override async Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = new CancellationToken())
        {
            // This check runs before the base save, so nothing is saved while offline. The user
            // sees an error dialog and the result is Failure.
            if (!_deviceInfoProvider.ConnectionToTheServerAvailable)
            {
                await _windowManager.ShowDialogAsync(Strings.ErrorTitle, Strings.ErrorMessageRequireInternetConnection);
                return CommandResult.Failure;
            }

            return await base.ExecuteAsync(cancellationToken);
        }

        protected override async Task OnAfterSaveAsync(ICoreDataObject savedCoreDataObject, bool isNewlyCreatedRecord)
        {
            // A form without this selector widget returns null, and the refresh is skipped.
            var registeredAppointmentsSelector = ExecutionContext.SourceForm.FindWidgetByType<RegisteredAppointmentsSelectorViewModel>();
            if (registeredAppointmentsSelector != null)
            {
                await registeredAppointmentsSelector.OnAfterRegistrationSavedAsync();
            }

            // If the field has no suggested value or no entries, the chain yields null. Otherwise
            // only the first entry's database string is used.
            var registrationStateDatabaseValue = savedCoreDataObject[FieldNames.EventRegistration.RegistrationState].GetValue<ISuggestedValue>()?.Values?.FirstOrDefault()?.GetDatabaseValue<string>();

            // A null or empty state skips the backend call entirely.
            if (!String.IsNullOrEmpty(registrationStateDatabaseValue))
            {
                // A progress indicator is shown as this may take a bit.
                await ExecutionContext.SourceForm.ExecuteWithProgressAsync(async () => await _backend.SetEventRegistrationState(savedCoreDataObject.GGUID, registrationStateDatabaseValue));
            }
            
            // The base post-save logic runs last, after the widget refresh and the backend state
            // update.
            await base.OnAfterSaveAsync(savedCoreDataObject, isNewlyCreatedRecord);
        }
    }
}
