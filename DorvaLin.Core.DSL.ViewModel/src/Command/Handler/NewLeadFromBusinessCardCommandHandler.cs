/*
 * Creates a lead of the XCAS_MESSELEAD object type from a scanned business card in two steps. It
 * first saves a new address record built from the card's fields, with the card image stored as a
 * linked document, then runs the generic "smartdesign.base.new_linked" command to start a lead
 * linked to that address. The chain is started in the background through the task executor, so
 * ProcessScannedBusinessCard returns before anything is saved. Save and backend errors are routed
 * to the general exception handler, and the command is offered only when both addresses and leads
 * may be created.
 */
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Command.Parameter;
using DorvaLin.Core.DSL.ViewModel.Command.Util;
using DorvaLin.Core.DSL.ViewModel.GeneralExceptionHandling;
using DorvaLin.Core.DSL.ViewModel.Navigation;
using DorvaLin.Core.DSL.ViewModel.VCard;
using DorvaLin.Core.Framework.Command;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Popup;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Storage.Common;
using LorleRix.Backend.Interface;
using LorleRix.DomainEntity;
using System;
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Data.Saver;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
  [HandlerForCommand("custom.xcas_messelead.new_from_businesscard")]
  public class NewLeadFromBusinessCardCommandHandler : NewFromBusinessCardCommandHandlerBase
  {
    private readonly ICoreDataObjectFactory _coreDataObjectFactory;
    private readonly IDataObjectRepository _dataObjectRepository;
    private readonly ICommandHandlerFactory _commandHandlerFactory;
    private readonly INavigationHelper _navigationHelper;
    private readonly ITaskExecutor _taskExecutor;
    private readonly IDataObjectInitializerFactory _dataObjectInitializerFactory;
    private readonly IGeneralExceptionHandler _generalExceptionHandler;
    /// <summary>
    /// The lead type is looked up by this fixed name; if the repository does not know it,
    /// GetLeadObjectType returns null and the base IsExecutable reports the command as unavailable.
    /// </summary>
    private readonly ObjectTypeName _leadObjectTypeName = (ObjectTypeName) "XCAS_MESSELEAD";

    public NewLeadFromBusinessCardCommandHandler(IObjectTypeDefinitionRepository objectTypeDefinitionRepository, IWindowManager windowManager, IFeatureSet featureSet, ICardScannerOpeningService cardScannerOpeningService, ICoreDataObjectFactory coreDataObjectFactory, IDataObjectRepository dataObjectRepository, ICommandHandlerFactory commandHandlerFactory, INavigationHelper navigationHelper, ITaskExecutor taskExecutor, IDataObjectInitializerFactory dataObjectInitializerFactory, IGeneralExceptionHandler generalExceptionHandler, ICreateAddressFromVCardHelper createAddressFromVCardHelper)
      : base(objectTypeDefinitionRepository, featureSet, windowManager, cardScannerOpeningService, createAddressFromVCardHelper)
    {
      _coreDataObjectFactory = coreDataObjectFactory;
      _dataObjectRepository = dataObjectRepository;
      _commandHandlerFactory = commandHandlerFactory;
      _navigationHelper = navigationHelper;
      _taskExecutor = taskExecutor;
      _dataObjectInitializerFactory = dataObjectInitializerFactory;
      _generalExceptionHandler = generalExceptionHandler;
    }

    protected override bool IsExecutable(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
    {
      // Address creation is required too, because the flow saves an address before any lead
      // exists; it is checked before the base checks.
      return CanCreate(ObjectTypeNames.Address) && base.IsExecutable(sourceForm, sourceWidget);
    }

    protected override ObjectType GetObjectType(IFormViewModel sourceForm)
    {
      // Ignores the form, so the base's create check always applies to the lead type.
      return GetLeadObjectType();
    }

    private ObjectType GetLeadObjectType()
    {
      return ObjectTypeDefinitionRepository.TryGetObjectType(_leadObjectTypeName, out var type) ? type : null;
    }

    private bool CanCreate(ObjectTypeName objectTypeName)
    {
      // A missing definition counts as not creatable.
      return GetObjectTypeDefinition(objectTypeName)?.CanCreate ?? false;
    }

    private ObjectTypeDefinition GetObjectTypeDefinition(ObjectTypeName objectTypeName)
    {
      try
      {
        return ObjectTypeDefinitionRepository.ResolveByObjectTypeName(objectTypeName);
      }
      catch (Model.Common.DefinitionNotFoundException)
      {
        // A name with no definition becomes null instead of an exception.
        return null;
      }
    }

    protected override void ProcessScannedBusinessCard(VCard.VCard vCard, CardScannerOpeningParameters parameters)
    {
      // The caller does not await this; save and backend failures are handled inside
      // SaveAddressAndOpenNewLeadForm.
      _taskExecutor.Forget(() => SaveAddressAndOpenNewLeadForm(vCard));
    }

    private async Task SaveAddressAndOpenNewLeadForm(VCard.VCard vCard)
    {
      try
      {
        // The lead step runs only after the address is saved, because the saved record becomes its
        // parent; a failed save skips it.
        ICoreDataObject contact = await SaveAddressRecord(vCard);
        await OpenNewLeadForm(contact);
      }
      catch (Exception e) when (e is SaveInterruptedException || e is SaveFailedException)
      {
        // For the two save exceptions, the wrapped backend exception rather than the save
        // exception itself is passed on.
        _generalExceptionHandler.HandleOnAction(((SaveException)e).InnerBackendException);
      }
      catch (BackendException e)
      {
        // Other backend errors go to the same handler; any other exception type is not caught
        // here.
        _generalExceptionHandler.HandleOnAction(e);
      }
    }

    private async Task<ICoreDataObject> SaveAddressRecord(VCard.VCard vCard)
    {
      // Values are corrected on vCard.Fields before those fields serve as initial values.
      CreateAddressFromVCardHelper.CorrectValues(vCard.Fields, false);
      ICoreDataObject coreDataObject = await CreateAddressDataObject(vCard);
      // The object returned by the save is used from here on, since its GGUID identifies the
      // address the card image is linked to.
      ICoreDataObject contact = await SaveCoreDataObject(coreDataObject);
      await CreateAddressFromVCardHelper.CreateLinkedBusinessCardDocument(contact.GGUID, vCard.BusinessCardImage);
      return contact;
    }

    private async Task<ICoreDataObject> CreateAddressDataObject(VCard.VCard vCard)
    {
      // A new address object wrapped for saving, then turned into an editable core object.
      var dataObject = new SavingDataObject(new DataObject(ObjectTypeNames.Address));
      ICoreDataObject coreDataObject = _coreDataObjectFactory.CreateCoreDataObjectForEditing(dataObject, null);
      await ApplyDefaults(coreDataObject, vCard.Fields);
      return coreDataObject;
    }

    private async Task<ICoreDataObject> SaveCoreDataObject(ICoreDataObject coreDataObject)
    {
      // The progress popup is closed in finally, so it goes away on success and on error; a null
      // popup is tolerated.
      PopupViewModel loadingIndicatorPopup = _navigationHelper.ShowProgressDialog(Strings.UploadingBusinessCard);
      try
      {
        return await _dataObjectRepository.UpdateAsync(coreDataObject);
      }
      finally
      {
        loadingIndicatorPopup?.Close();
      }
    }

    /// <summary>
    /// Runs the contact initializers for the address type with the card's fields as initial values;
    /// virtual so subclasses can change how the address is prefilled.
    /// </summary>
    protected virtual async Task ApplyDefaults(ICoreDataObject coreDataObject, System.Collections.Generic.Dictionary<FieldName, object> initialFieldValues)
    {
      await _dataObjectInitializerFactory.CreateContactInitializers(coreDataObject.ObjectType
      ).InitializeDataObjectAsync(coreDataObject, initialFieldValues);
    }

    private async Task OpenNewLeadForm(ICoreDataObject contact)
    {
      // The saved address is the parent and OpenAfterSaving is false; TargetObjectType would be
      // null for an undefined lead type, which IsExecutable already rules out.
      var commandParameters = new NewLinkedCommandParameters()
      {
        TargetObjectType = GetLeadObjectType(),
        ParentDataObject = contact,
        OpenAfterSaving = false
      };
      // Uses the default empty execution context, since no source form reaches this background
      // path.
      await _commandHandlerFactory.ExecuteOnceAsync("smartdesign.base.new_linked", ExecutionContext.EmptyCommandExecutionContext.Default, commandParameters);
    }
  }
}
