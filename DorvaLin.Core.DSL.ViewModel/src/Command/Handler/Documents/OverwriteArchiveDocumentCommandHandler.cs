/*
 * Replaces the file content of an archive document with a file the user picks. CanExecute rejects
 * read-mode forms and sources that are not documents. It then waits for the complete record and
 * allows only archive documents that are either not checked out and editable, or checked out by
 * the current session owner. ExecuteAsync repeats that check on the awaited record and needs a
 * server connection. It then picks a file, attaches its stream to an editable clone, updates it
 * through the repository and triggers a window reload. Failures are logged and shown in a dialog,
 * with a separate message for an ETag conflict.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Data;
using VelreRa.Extensions;
using VelreRa.Logging;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.ViewModel.Command.Util;
using DorvaLin.Core.DSL.ViewModel.Service.FilePicking;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Command.Handler;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Saver;
using DorvaLin.Core.Framework.Layout;
using LorleRix.Backend.Exceptions;
using LorleRix.DomainEntity;
using LorleRix.DomainEntity.Schema.SelectionValueListFieldType;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.Documents
{
    [HandlerForCommand("smartdesign.document.document_overwrite")]
    public class OverwriteArchiveDocumentCommandHandler : CommandHandler
    {
        private static readonly ILogger Logger = LogManager.Get<OverwriteArchiveDocumentCommandHandler>();

        private readonly IDataObjectRepository _dataObjectRepository;
        private readonly ISession _session;
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        private readonly IWindowManager _windowManager;
        private readonly ICrossFilePicker _filePicker;
        private readonly ICoreDataObjectFactory _coreDataObjectFactory;
        private readonly CompleteCoreDataObjectCommandTask _completeCoreDataObjectCommandTask;

        public OverwriteArchiveDocumentCommandHandler(IDataObjectRepository dataObjectRepository, ISession session, IDeviceInfoProvider deviceInfoProvider,
            IWindowManager windowManager, ICrossFilePicker filePicker, ICoreDataObjectFactory coreDataObjectFactory)
        {
            _dataObjectRepository = dataObjectRepository;
            _session = session;
            _deviceInfoProvider = deviceInfoProvider;
            _windowManager = windowManager;
            _filePicker = filePicker;
            _coreDataObjectFactory = coreDataObjectFactory;
            _completeCoreDataObjectCommandTask = new CompleteCoreDataObjectCommandTask(dataObjectRepository, this);
        }

        public override CommandCanExecuteState CanExecute()
        {
            // A null SourceForm fails the pattern, so the check continues instead of disabling.
            if (ExecutionContext.SourceForm?.Mode is DSL.Model.Form.FormState.Read)
                return CommandCanExecuteState.NotExecutable;

            if (!ExecutionContext.TryGetSourceObject(out ICoreDataObject coreDataObject) ||
                ((ICoreXrmObject)coreDataObject).ObjectTypeName != ObjectTypeNames.Document)
            {
                return CommandCanExecuteState.NotExecutable;
            }

            // Until the complete record is loaded, the state is Indeterminate rather than a guess.
            if (!_completeCoreDataObjectCommandTask.TryGetResult(out ICoreDataObject cachedDataObject))
                return CommandCanExecuteState.Indeterminate;

            if (!CanOverwriteArchiveDocument(cachedDataObject))
                return CommandCanExecuteState.NotExecutable;

            return CommandCanExecuteState.Executable;
        }

        private bool CanOverwriteArchiveDocument(ICoreDataObject coreDataObject)
        {
            // The type comparison ignores case, so "archive" and "Archive" both qualify.
            if (coreDataObject?.ObjectTypeName != ObjectTypeNames.Document ||
                !string.Equals(coreDataObject?[FieldNames.Document.Type].GetValue<string>(), "ARCHIVE", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            var checkoutUserGuid = coreDataObject[FieldNames.Document.CheckoutUserGuid].GetValue<GUID>();

            // && binds tighter than ||, so this is (not checked out and editable) or (checked out
            // by the owner). For example, a document checked out by another user returns false
            // even when editable, and one checked out by the session owner returns true even when
            // not editable.
            return checkoutUserGuid == null && coreDataObject.Editable || checkoutUserGuid == _session.Owner.Guid;
        }

        public override async Task<CommandResult> ExecuteAsync(CancellationToken cancellationToken = default)
        {
            // The connection check comes first, so without a server nothing is loaded and no file
            // picker opens.
            if (!_deviceInfoProvider.ConnectionToTheServerAvailable)
            {
                await _windowManager.ShowDialogAsync(Strings.ErrorTitle, Strings.ErrorMessageRequireInternetConnection);
                return CommandResult.Failure;
            }
            var coreDataObject = await _completeCoreDataObjectCommandTask.GetResultAsync();
            // Checks again on the awaited record, because execution does not depend on an earlier
            // CanExecute result.
            if (!CanOverwriteArchiveDocument(coreDataObject))
            {
                return CommandResult.Failure;
            }

            var document = await PickDocumentAsync();
            // Null means the user chose nothing or the choice had no single file; the command
            // fails without a dialog.
            if (document == null)
            {
                return CommandResult.Failure;
            }

            return await OverwriteDocumentAsync(coreDataObject, document);
        }

        private async Task<IStreamProvider> PickDocumentAsync()
        {
            var picker = _filePicker;
            var document = await picker.ChooseFile();

            // Only SingleFile is used; a null result from ChooseFile also yields null here.
            return document?.SingleFile != null
                ? new GenericFileStreamProvider(document.SingleFile)
                : null;
        }

        private async Task<CommandResult> OverwriteDocumentAsync(ICoreDataObject coreDataObject, IStreamProvider documentStream)
        {
            var formViewModel = ExecutionContext.SourceForm;
            // Started before the try so the finally block always finishes it, including on the
            // early failure return inside.
            formViewModel?.ProgressTracker?.Start();
            try
            {
                var coreDataObjectForSaving = _coreDataObjectFactory.CloneForEditing(coreDataObject);
                // The stream can only travel on a SavingDataObject; any other wrapped object ends
                // the command as a failure without saving.
                if (!(coreDataObjectForSaving.WrappedDataObject is SavingDataObject savingDataObject))
                {
                    return CommandResult.Failure;
                }
                savingDataObject.StreamProvider = documentStream;
                await _dataObjectRepository.UpdateAsync(coreDataObjectForSaving);
                // The reload is started without awaiting, so Success is returned while it runs.
                _windowManager.ReloadAsync().Forget();

                return CommandResult.Success;
            }
            catch (Exception exception)
            {
                Logger.Error("Failed overwriting archive document.", exception);
                var errorMessage = Strings.ErrorMessageSaveFailed;
                // A save failure caused by an ETag mismatch means the item changed meanwhile, so
                // the user is told to reload instead of seeing the generic message.
                if (exception is SaveFailedException && exception.InnerException is IncorrectETagException)
                {
                    errorMessage = Strings.ConflictOnSaveItemChangedWithReloadMessage;
                }

                await _windowManager.ShowDialogAsync(Strings.ErrorTitle, errorMessage);
                return CommandResult.Failure;
            }
            finally
            {
                formViewModel?.ProgressTracker?.Finish();
            }
        }
    }
}
