/*
 * Creates an archive document from a file, building on the shared document base, which resolves
 * the Document object type. CreateInitializers supplies the archive-specific initializer set.
 * ConfigureInitializationParametersBuilderAsync either accepts a stream provider already present
 * in Parameters or opens the file picker. It then feeds the chosen file into the builder as its
 * content stream and derives the keyword and file-type fields from it.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Base.Availability;
using VelreRa.Data;
using VelreRa.Storage;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Navigation;
using DorvaLin.Core.DSL.ViewModel.Service.FilePicking;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.Scripting;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.New
{
    [HandlerForCommand("smartdesign.document.new_archive_document")]
    public class NewDocumentArchiveCommandHandler : NewDocumentCommandHandlerBase
    {
        /// <summary>
        /// The file picker is used only when no stream provider arrives with the command
        /// parameters.
        /// </summary>
        private readonly ICrossFilePicker _filePicker;

        public NewDocumentArchiveCommandHandler(IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IAvailabilitySet availabilitySet, IWindowManager windowManager, ICoreDataObjectFactory coreDataObjectFactory,
            IDataObjectInitializerFactory dataObjectInitializerFactory, IRecordNavigationFactory recordNavigationFactory,
            INavigationService navigationService, INavigationHelper navigationHelper,
            IScriptContextRepository scriptContextRepository, IDataObjectRepository dataObjectRepository,
            ICrossFilePicker filePicker)
            : base(objectTypeDefinitionRepository, availabilitySet, windowManager, coreDataObjectFactory,
                dataObjectInitializerFactory, recordNavigationFactory, navigationService,
                navigationHelper, scriptContextRepository, dataObjectRepository)
        {
            _filePicker = filePicker;
        }
        protected override IDataObjectInitializerCollection CreateInitializers(
            IDataObjectInitializerFactory dataObjectInitializerFactory, ObjectType objectType)
        {
            // Definition.InAppId is passed along with the object type, so the factory builds the
            // archive-document initializers for this command definition.
            return dataObjectInitializerFactory.CreateArchiveDocumentInitializers(objectType, Definition.InAppId);
        }

        protected override async Task<bool> ConfigureInitializationParametersBuilderAsync(
            DataObjectInitializationParametersBuilder initializationParametersBuilder, ObjectType objectType)
        {
            // When the caller already supplied a stream, no picker is shown and true is returned
            // with the builder left untouched.
            if (Parameters?.InitializationParameters?.StreamProvider != null)
                return true;

            // The picker call is awaited through InteractableTaskExecutor.YieldAndAwaitAsync. A
            // null result and a null SingleFile both end up as a null file here.
            var file = (await InteractableTaskExecutor
                .YieldAndAwaitAsync(_filePicker.ChooseFile()))?.SingleFile;

            // Returning false reports that no file was chosen, and nothing has been written to the
            // builder at this point.
            if (file == null)
                return false;

            // The stream provider is set before any field values, so a file with no name or file
            // type still supplies its content.
            initializationParametersBuilder.SetStreamProvider(new GenericFileStreamProvider(file));

            // The keyword is set only when the file has a non-empty name. Otherwise this method
            // does not touch the keyword field.
            if (!string.IsNullOrEmpty(file.Name))
                initializationParametersBuilder.SetFieldValue(FieldNames.Keyword, file.GetNameWithoutExtension());

            var fileType = file.GetGwFileType();
            // The file type field is set only for a non-empty value from GetGwFileType. An empty
            // or null result leaves it unset here.
            if (!string.IsNullOrEmpty(fileType))
                initializationParametersBuilder.SetFieldValue(FieldNames.Document.FileType, fileType);

            return true;
        }
    }
}
