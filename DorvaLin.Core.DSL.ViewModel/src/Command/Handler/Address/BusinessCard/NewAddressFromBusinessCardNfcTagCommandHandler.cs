/*
 * Reads an NFC tag and turns its first vCard MIME record that parses into a business card, which
 * the base handler then uses to create an address. CanExecute adds a reader-availability check to
 * the base check, and whether a tag is present is found out only when the command runs. A failed
 * read shows the unknown-error dialog and returns null. If the tag has no record that yields a
 * card, a format error is shown instead. In both cases the base handler then returns Failure,
 * while cancellation propagates throughout.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.AddressCreation;
using DorvaLin.Core.DSL.ViewModel.Features.BusinessCard.VCardParser;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Common.Devices.Nfc;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.DSL.ViewModel.Features.BusinessCard;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.Address.BusinessCard
{
    /// <summary>
    /// Internal command for creating new address data object from business card nfc tag data.
    /// </summary>
    [HandlerForCommand(CommandId)]
    public class NewAddressFromBusinessCardNfcTagCommandHandler
        : NewAddressFromBusinessCardCommandHandlerBase
    {
        // ========================================================================
        // CommandId
        // ========================================================================

        public const string CommandId = "dorvalin.internal.NewAddressFromBusinessCardNfcTag";

        // ========================================================================
        // Data
        // ========================================================================

        private readonly INfcReader _nfcReader;
        /// <summary>
        /// Parses each candidate record's decoded payload until one yields a card.
        /// </summary>
        private readonly IVCardParser _vCardParser;
        /// <summary>
        /// Compared case-insensitively with each record's MIME type, so for example "TEXT/VCARD"
        /// also matches.
        /// </summary>
        private static readonly string[] VCardMimeTypes =
        {
            "text/x-vcard",
            "text/vcard"
        };

        // ========================================================================
        // Constructor
        // ========================================================================

        public NewAddressFromBusinessCardNfcTagCommandHandler(
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IBusinessCardAddressCreationService businessCardAddressCreationService,
            IWindowManager windowManager,
            IDataObjectRepository dataObjectRepository,
            INfcReader nfcReader,
            IVCardParser vCardParser)
            : base(objectTypeDefinitionRepository, businessCardAddressCreationService, windowManager, dataObjectRepository)
        {
            _nfcReader = nfcReader;
            _vCardParser = vCardParser;
        }

        // ========================================================================
        // Public Methods
        // ========================================================================

        public override CommandCanExecuteState CanExecute()
        {
            // The base result is passed through unchanged when the address type is missing or not
            // creatable.
            var canExecuteState = base.CanExecute();
            if (canExecuteState != CommandCanExecuteState.Executable)
            {
                return canExecuteState;
            }

            // Only perform basic check if nfc reader is available.
            // Validation for an available nfc tag is only performed when actually
            // executing the command.
            if (!_nfcReader.Available)
            {
                return CommandCanExecuteState.NotExecutable;
            }

            return CommandCanExecuteState.Executable;
        }

        // ========================================================================
        // Protected Methods
        // ========================================================================

        protected override async Task<BusinessCardDataObject> GetBusinessCardAsync(CancellationToken cancellationToken)
        {
            // ReadNfcTagAsync has already shown a dialog if reading threw.
            var nfcTag = await InteractableTaskExecutor.YieldAndAwaitAsync(
                ReadNfcTagAsync(cancellationToken));

            // No format message here: a null tag from the reader ends the command silently with
            // Failure.
            if (nfcTag == null)
            {
                return null;
            }

            // Stays null unless some record parses to a non-null card.
            BusinessCardDataObject businessCard = null;

            // A tag whose Records is null gives an empty sequence, so the loop is skipped and the
            // format error is shown; non-MIME records and other MIME types are filtered out.
            var records = nfcTag?.Records?
                .Where(record => record.Type == NfcRecordType.Mime
                    && VCardMimeTypes.Any(mimeType => mimeType.Equals(record.MimeType, StringComparison.OrdinalIgnoreCase)))
                ?? Enumerable.Empty<NfcRecord>();

            foreach (var record in records)
            {
                try
                {
                    // The payload is decoded as UTF-8, and a null payload becomes an empty string
                    // instead of throwing.
                    var payloadString = Encoding.UTF8.GetString(record.Payload ?? Array.Empty<byte>());
                    // A null result or an exception from the parser moves on to the next matching
                    // record.
                    businessCard = await _vCardParser.ParseVCardFromStringAsync(payloadString);
                    if (businessCard != null)
                    {
                        // The first record that parses wins, and any later vCard records are
                        // ignored.
                        break;
                    }
                }
                catch
                {
                    // Ignore errors
                }
            }

            // Reached when there were no matching records or when every matching record failed or
            // parsed to null.
            if (businessCard == null)
            {
                await DisplayErrorMessageAsync(Strings.ErrorMessageNfcContentNotValidFormat);
            }

            // Null here makes the base ExecuteAsync return Failure without showing another dialog.
            return businessCard;
        }

        /// <summary>
        /// Cancellation is rethrown so the base handler also rethrows it, and any other read
        /// failure becomes null after the unknown-error dialog.
        /// </summary>
        private async Task<NfcTag> ReadNfcTagAsync(CancellationToken cancellationToken)
        {
            try
            {
                return await _nfcReader.ReadAsync(cancellationToken);
            }
            catch (System.OperationCanceledException)
            {
                throw;
            }
            catch (Exception)
            {
                await DisplayErrorMessageAsync(Strings.ErrorMessageUnknownError);
                return null;
            }
        }
    }
}
