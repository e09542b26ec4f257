/*
 * Creates an address from a business card by scanning a QR code and parsing its text as a vCard.
 * CanExecute reads a background task that reports whether scanning is available; until that task
 * finishes, the command reports Indeterminate instead of waiting. Scanner and vCard errors are
 * shown to the user and end in a null card, the same result as a scan that returns nothing.
 */
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.Base.Resource.Icons;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Resources;
using DorvaLin.Core.DSL.ViewModel.Features.BusinessCard;
using DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.AddressCreation;
using DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.VCardParser;
using DorvaLin.Core.Framework.Common.Devices.Barcode;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Util;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Layout;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.Address.BusinessCard
{
    [HandlerForCommand(CommandId)]
    public class NewAddressFromBusinessCardQrCodeCommandHandler
        : NewAddressFromBusinessCardCommandHandlerBase
    {
        public new const string CommandId = "dorvalin.internal.NewAddressFromBusinessCardQrCode";

        private readonly IBarcodeScanner _barcodeScanner;
        private readonly IVCardParser _vCardParser;

        /// <summary>
        /// Holds the answer to whether scanning is available, so CanExecute can read it without
        /// blocking.
        /// </summary>
        private readonly CommandTask<bool> _scanningAvailableTask;

        public override CommandCanExecuteState CanExecute()
        {
            CommandCanExecuteState baseCanExecuteState = base.CanExecute();
            if (baseCanExecuteState != CommandCanExecuteState.Executable)
            {
                return baseCanExecuteState;
            }

            bool scanningAvailable;
            // TryGetResult fails while the task is still running, giving Indeterminate rather than
            // a guess either way.
            if (!_scanningAvailableTask.TryGetResult(out scanningAvailable))
            {
                return CommandCanExecuteState.Indeterminate;
            }

            if (!scanningAvailable)
            {
                return CommandCanExecuteState.NotExecutable;
            }

            return CommandCanExecuteState.Executable;
        }

        protected override async Task<BusinessCardDataObject> GetBusinessCardAsync(CancellationToken cancellationToken)
        {
            try
            {
                string barcodeResult =
                    await
                        InteractableTaskExecutor.YieldAndAwaitAsync(
                            _barcodeScanner.ScanAsync(cancellationToken: cancellationToken));

                // A null scan result returns null with no error message, unlike the exception
                // paths below.
                if (barcodeResult == null)
                {
                    return null;
                }

                return
                    await _vCardParser.ParseVCardFromStringAsync(barcodeResult);
            }
            catch (BarcodeScannerException exception)
            {
                // Shows the scanner's own message when it has one; a null or empty DisplayMessage
                // falls back to the generic unknown-error text.
                await
                    DisplayErrorMessageAsync(
                        !string.IsNullOrEmpty(exception.DisplayMessage)
                            ? exception.DisplayMessage
                            : Strings.ErrorMessageUnknownError);
            }
            catch (MalformedVCardException)
            {
                await
                    DisplayErrorMessageAsync(
                        Strings.ErrorMessageQrCodeContentNotValidFormat);
            }

            // Reached only after one of the catch blocks has shown its message; successful paths
            // return earlier.
            return null;
        }
    }
}
