/*
 * Supplies the memo-document initializers for a new linked record and passes the dependencies
 * straight to NewLinkedCommandHandler.
 */
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Data.Linking;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Form;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler.Linkage
{
    /// <summary>
    /// Derives directly from NewLinkedCommandHandler rather than from the address handler base, so
    /// only that class's behaviour applies here.
    /// </summary>
    [HandlerForCommand("smartdesign.document.new_linked_memo_document")]
    public class NewLinkedDocumentMemoCommandHandler : NewLinkedCommandHandler
    {

        public NewLinkedDocumentMemoCommandHandler(IDataObjectInitializerFactory dataObjectInitializerFactory
            ,IObjectTypeDefinitionRepository objectTypeDefinitionRepository
            ,ILinkHandler linkHandler ,IDataObjectRepository dataObjectRepository) 
            : base(dataObjectInitializerFactory, objectTypeDefinitionRepository, linkHandler, dataObjectRepository)
            {
            }

        /// <summary>
        /// The parameters argument is ignored; only the object type and source form reach the
        /// factory's memo initializers.
        /// </summary>
        protected override IDataObjectInitializerCollection CreateDataObjectInitializers(ObjectType objectType
            , IFormViewModel sourceForm, Parameter.NewLinkedCommandParameters parameters)
        {
            return DataObjectInitializerFactory.CreateDocumentMemoInitializers(objectType, sourceForm);
        }
    }
}
