/*
 * Saves an event registration through the shared save handler, adding a feature gate, a
 * server-connection check and extra after-save steps. After the base save, it notifies the
 * registered-appointments selector widget if the form has one. It then pushes the saved record's
 * registration state to the backend under a progress indicator, and runs the base after-save steps
 * last.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.ViewModel.Command.ExecutionContext;
using DorvaLin.Core.DSL.ViewModel.Form;
using DorvaLin.Core.DSL.ViewModel.Service.AddressDuplicateCheck;
using DorvaLin.Core.DSL.ViewModel.Widget.Events;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.ValueType;
using DorvaLin.Core.Framework.Layout;
using LorleRix.Backend;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
    [HandlerForCommand("smartdesign.registration.saveRegistration")]
    public class SaveEventRegistrationCommandHandler : SaveChangesCommandHandler
    {
        private readonly IWindowManager _windowManager;

        private readonly IBackend _backend;

        private readonly IDeviceInfoProvider _deviceInfoProvider;

        private readonly IFeatureSet _featureSet;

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
            // Same feature gate as the status-change command: while registration editing is
            // unavailable the save is NotExecutable.
            if (!_featureSet.EventRegistrationEditing.IsAvailable)
            {
                return CommandCanExecuteState.NotExecutable;
            }

            return base.CanExecute();
        }

        public override async Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            // Checked before the base save, so no save starts while the server is unreachable.
            if (!_deviceInfoProvider.ConnectionToTheServerAvailable)
            {
                await _windowManager.ShowDialogAsync(Strings.ErrorTitle, Strings.ErrorMessageRequireInternetConnection);
                return CommandResult.Failure;
            }

            return await base.ExecuteAsync(cancellationToken);
        }

        protected override async Task OnAfterSaveAsync(ICoreDataObject savedCoreDataObject, bool isNewlyCreatedRecord)
        {
            // Forms without this widget skip the notification.
            var registeredAppointmentsSelectorWidget = ExecutionContext.SourceForm.FindWidgetByType<RegisteredAppointmentsSelectorViewModel>();
            if (registeredAppointmentsSelectorWidget != null)
            {
                await registeredAppointmentsSelectorWidget.OnAfterRegistrationSavedAsync();
            }

            // Takes the database value of the first entry in the state field's suggested value; a
            // null anywhere in the chain, or an empty string, skips the backend call.
            var registrationStateDatabaseValue = savedCoreDataObject[FieldNames.EventRegistration.RegistrationState].GetValue<ISuggestedValue>()?.Values?.FirstOrDefault()?.GetDatabaseValue<string>();

            if (!string.IsNullOrEmpty(registrationStateDatabaseValue))
            {
                await ExecutionContext.SourceForm.ExecuteWithProgressAsync(async () =>
                {
                    // Sent as its own backend call after the save, using the GGUID of the record
                    // that was just saved.
                    await _backend.SetEventRegistrationState(savedCoreDataObject.GGUID, registrationStateDatabaseValue);
                });
            }

            // The base after-save steps run last, after the state has been sent.
            await base.OnAfterSaveAsync(savedCoreDataObject, isNewlyCreatedRecord);
        }
    }
}
