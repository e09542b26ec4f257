/*
 * Starts an address book import once connectivity allows it. With no network it shows an error
 * dialog and fails, and on a connection below Wifi it first asks the user to confirm. The import
 * is started without being awaited, the source form is dismissed, and the result of the base
 * ExecuteAsync is returned.
 */
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.ViewModel.Features.AddressBookImport;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Dialog;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
    [HandlerForCommand("dorvalin.import.StartAddressImport")]
    public class StartAddressImportCommandHandler : CommandHandler
    {
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly IWindowManager _windowManager;
        private readonly IAddressBookImportService _addressBookImportService;

        public StartAddressImportCommandHandler(
            IDeviceInfoProvider deviceInfoProvider,
            IWindowManager windowManager,
            IAddressBookImportService addressBookImportService)
        {
            _deviceInfoProvider = deviceInfoProvider;
            _windowManager = windowManager;
            _addressBookImportService = addressBookImportService;
        }

        public override async Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = new CancellationToken())
        {
            // Some network is required before the connection type is even checked.
            if (!_deviceInfoProvider.NetworkConnectionAvailable)
            {
                await _windowManager.ShowDialogAsync(Strings.ErrorTitle, Strings.ErrorMessageRequireInternetConnection);
                return CommandResult.Failure;
            }

            // A connection slower than Wifi is accepted only after an explicit Yes; No or any
            // other dialog result ends with Failure.
            if (!_deviceInfoProvider.IsNetworkConnectionAtLeast(NetworkConnectionType.Wifi))
            {
                var dialog = DialogBuilder
                    .CreateDialog(Strings.DialogHintTitle, Strings.ContactImportNoWifiConnectionWarning)
                    .WithPositiveAction(Strings.DialogYesButtonText)
                    .WithNegativeAction(Strings.DialogNoButtonText)
                    .Build();

                var dialogResult = await _windowManager.ShowDialogAsync(dialog);

                if (dialogResult != DialogResult.Positive)
                {
                    return CommandResult.Failure;
                }
            }

            // The import task is not awaited, so the form is dismissed straight away while the
            // import runs.
            _addressBookImportService.StartAddressImportAsync(ExecutionContext.SourceForm).Forget();
            await ExecutionContext.SourceForm.DismissAsync();

            // The handler's own result is whatever the base ExecuteAsync returns.
            return await base.ExecuteAsync(cancellationToken);
        }
    }
}
