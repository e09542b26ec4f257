/*
 * Starts an address book import after checking the network connection. With no connection at all,
 * it shows an error and fails. On a connection below WiFi, it asks the user to confirm first. It
 * then starts the import without waiting for it and returns the base handler's result.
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

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.Address;

[HandlerForCommand("dorvalin.import.StartAddressImport")]
public class StartAddressImportCommandHandler : CommandHandler
{
    private readonly IDeviceInfoProvider _deviceInfoProvider;
    private readonly IWindowManager _windowManager;
    private readonly IAddressBookImportService _addressBookImportService;

    public StartAddressImportCommandHandler(IDeviceInfoProvider deviceInfoProvider, IWindowManager windowManager, IAddressBookImportService addressBookImportService)
    {
        _deviceInfoProvider = deviceInfoProvider;
        _windowManager = windowManager;
        _addressBookImportService = addressBookImportService;
    }
        
    public override async Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken=default)
    {
        if (!this._deviceInfoProvider.NetworkConnectionAvailable)
        {
            await this._windowManager.ShowDialogAsync(Strings.ErrorTitle, Strings.ErrorMessageRequireInternetConnection);
            return CommandResult.Failure;
        }
        
        // This check is reached only when some connection exists; anything below WiFi needs a Yes
        // from the user before the import starts.
        if (!this._deviceInfoProvider.IsNetworkConnectionAtLeast(NetworkConnectionType.WiFi))
        {
            DialogViewModel dialog = DialogBuilder.CreateDialog(Strings.DialogHintTitle, Strings.ContactImportNoWifiConnectionWarning)
                .WithPositiveAction(Strings.DialogYesButtonText,null)
                .WithNegativeAction(Strings.DialogNoButtonText,null)
                .Build();
                    
            DialogResult negativeResult = await this._windowManager.ShowDialogAsync(dialog);
            // Any result other than Positive, not only No, stops the command with Failure.
            if (negativeResult != DialogResult.Positive)
            {
                return CommandResult.Failure;
            }
        }

        // The import task is not awaited, so the command completes while the import may still be
        // running; it receives the form this execution came from.
        this._addressBookImportService.StartAddressImportAsync(this.ExecutionContext.SourceForm).Forget();
        return await base.ExecuteAsync(cancellationToken);
    }
}
