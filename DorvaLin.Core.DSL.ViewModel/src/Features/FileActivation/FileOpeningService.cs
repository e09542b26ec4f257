using System.IO;
using System.Threading.Tasks;
using VelreRa.Logging;
using VelreRa.Storage;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.Framework.Layout.Dialog;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Features.FileActivation
{
    /// <summary>
    /// FileOpeningService.
    /// </summary>
    public class FileOpeningService : IFileOpeningService
    {
        /// <summary>
        /// The logger.
        /// </summary>
        private static readonly ILogger Logger = LogManager.Get<FileOpeningService>();

        /// <summary>
        /// The dialog manager.
        /// </summary>
        private readonly IDialogManager _dialogManager;

        /// <summary>
        /// The strategy factory.
        /// </summary>
        private readonly IFileOpeningStrategyFactory _strategyFactory;

        /// <summary>
        /// The storage provider.
        /// </summary>
        private readonly IStorageProvider _storageProvider;

        /// <summary>
        /// The object type definition repository.
        /// </summary>
        private readonly IObjectTypeDefinitionRepository _objectTypeDefinitionRepository;

        /// <summary>
        /// The archive document file opening service.
        /// </summary>
        private readonly IArchiveDocumentFileOpeningService _archiveDocumentFileOpeningService;

        /// <summary>
        /// Initializes a new instance of the <see cref="FileOpeningService" /> class.
        /// </summary>
        /// <param name="dialogManager">The dialog manager.</param>
        /// <param name="strategyFactory">The strategy factory.</param>
        /// <param name="storageProvider">The storage provider.</param>
        /// <param name="objectTypeDefinitionRepository">The object type definition repository.</param>
        /// <param name="archiveDocumentFileOpeningService">The archive document file opening service.</param>
        public FileOpeningService(
            IDialogManager dialogManager,
            IFileOpeningStrategyFactory strategyFactory,
            IStorageProvider storageProvider,
            IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IArchiveDocumentFileOpeningService archiveDocumentFileOpeningService)
        {
            _dialogManager = dialogManager;
            _strategyFactory = strategyFactory;
            _storageProvider = storageProvider;
            _objectTypeDefinitionRepository = objectTypeDefinitionRepository;
            _archiveDocumentFileOpeningService = archiveDocumentFileOpeningService;
        }

        /// <summary>
        /// For either upload intent the extension is ignored; only permission to create documents
        /// matters. Other intents need a strategy registered for the extension.
        /// </summary>
        public bool CanOpenFile(string extension, FileOpeningIntent intent)
        {
            if (intent == FileOpeningIntent.Upload || intent == FileOpeningIntent.UploadIntoContext)
            {
                // False when the document type definition is missing or does not allow creation.
                return _objectTypeDefinitionRepository.TryGetObjectTypeDefinition(ObjectTypeNames.Document, out var objectTypeDefinition)
                       && objectTypeDefinition.CanCreate;
            }

            return _strategyFactory.HasHandlerForFileType(extension);
        }

        /// <summary>
        /// Opens the file.
        /// </summary>
        /// <param name="path">The path.</param>
        public async Task OpenFile(string path, FileOpeningIntent intent = FileOpeningIntent.Open)
        {
            var crossPlatformFile = _storageProvider.GetExternalFile(path);

            // An unreadable file stops here with a general error dialog, before any handler or
            // strategy is tried.
            if (!await crossPlatformFile.IsReadableAsync())
            {
                await ShowFileCannotBeOpenedErrorDialog();
                return;
            }

            // For Upload the archive document service gets the first chance; if it reports the
            // file as handled, no strategy runs.
            if (intent == FileOpeningIntent.Upload)
            {
                var archiveDocumentFileOpeningResult = await _archiveDocumentFileOpeningService.HandleAsync(crossPlatformFile);
                if (archiveDocumentFileOpeningResult.Handled)
                {
                    return;
                }
            }

            // The extension comes from the path, including its leading dot, and is empty when the
            // path has none.
            var strategyFromStrategyFactory = _strategyFactory.CreateFileOpeningStrategy(Path.GetExtension(path), intent);
            if (strategyFromStrategyFactory != null)
            {
                // Strategy failures are only logged, so a faulty handler never propagates out of
                // OpenFile and shows no dialog.
                try
                {
                    await strategyFromStrategyFactory.ProcessFileAsync(crossPlatformFile);
                }
                catch (System.Exception e)
                {
                    Logger.Error("Error on processing file in FileOpeningService", e);
                }
            }
        }

        /// <summary>
        /// Shows the file cannot be opened error dialog.
        /// </summary>
        private async Task ShowFileCannotBeOpenedErrorDialog()
        {
            await _dialogManager.ShowDialogAsync(Strings.ErrorTitle, Strings.OpenPendingFileGeneralErrorText);
        }
    }
}
