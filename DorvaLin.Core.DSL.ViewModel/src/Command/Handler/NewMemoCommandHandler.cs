/*
 * Handles the "smartdesign.document.new_memo_document" command with the general new-record flow of
 * NewCommandHandler, changing only how the new record is initialized: memo-document initializers
 * are used in place of the base's. All injected services go unchanged to the base constructor.
 */
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Command.Parameter;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Navigation;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
  [HandlerForCommand("smartdesign.document.new_memo_document")]
  public class NewMemoCommandHandler : NewCommandHandler
  {
    public NewMemoCommandHandler(INavigationService navigationService, ICoreDataObjectFactory coreDataObjectFactory, IDataObjectRepository dataObjectRepository, IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IMainThreadDispatcher mainThreadDispatcher, IWindowManager windowManager, IDataObjectInitializerFactory dataObjectInitializerFactory, IAvailabilitySet availabilitySet)
      : base(navigationService, coreDataObjectFactory, dataObjectRepository, objectTypeDefinitionRepository, mainThreadDispatcher, windowManager, dataObjectInitializerFactory, availabilitySet)
    {
    }

    internal override IDataObjectInitializerCollection CreateDataObjectInitializers(ObjectType objectType, IFormViewModel sourceForm, NewCommandParameters parameters)
    {
      // Builds the memo initializer set from the object type and source form; the parameters
      // argument is not used here.
      return DataObjectInitializerFactory.CreateDocumentMemoInitializers(objectType, sourceForm);
    }
  }
}
