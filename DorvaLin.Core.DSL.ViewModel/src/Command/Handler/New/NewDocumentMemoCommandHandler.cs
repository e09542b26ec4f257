/*
 * Handles the memo-document creation command by combining the Document object type from
 * NewDocumentCommandHandlerBase with memo-specific initializers. The constructor forwards every
 * dependency to the base unchanged and adds no state of its own. The only behavior this class
 * contributes is its choice of initializer set.
 */
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.ViewModel.Navigation;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.Scripting;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Base.Availability;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.New
{
    [HandlerForCommand("smartdesign.document.new_memo_document")]
    public class NewDocumentMemoCommandHandler : NewDocumentCommandHandlerBase
    {
        public NewDocumentMemoCommandHandler(IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
            IAvailabilitySet availabilitySet, IWindowManager windowManager, ICoreDataObjectFactory coreDataObjectFactory,
            IDataObjectInitializerFactory dataObjectInitializerFactory, IRecordNavigationFactory recordNavigationFactory,
            INavigationService navigationService, INavigationHelper navigationHelper,
            IScriptContextRepository scriptContextRepository, IDataObjectRepository dataObjectRepository)
            : base(objectTypeDefinitionRepository, availabilitySet, windowManager, coreDataObjectFactory,
                dataObjectInitializerFactory, recordNavigationFactory, navigationService, navigationHelper,
                scriptContextRepository, dataObjectRepository)
        {
        }
        protected override IDataObjectInitializerCollection CreateInitializers(
            IDataObjectInitializerFactory dataObjectInitializerFactory, ObjectType objectType)
        {
            // This class does not override ConfigureInitializationParametersBuilderAsync, so
            // unlike the archive handler it never asks for a file. The factory receives this
            // command's Definition.InAppId alongside the object type.
            return dataObjectInitializerFactory.CreateDocumentMemoInitializers(objectType, Definition.InAppId);
        }
    }
}
