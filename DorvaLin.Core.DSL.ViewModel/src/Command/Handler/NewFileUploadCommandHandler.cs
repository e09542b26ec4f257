/*
 * Creates archive document records from picked files, as the shared base for upload commands whose
 * subclasses decide how a file is picked. Execution first checks that archive document creation is
 * available, then takes either a file result handed in through the parameters or one from
 * PickFile. A single file goes through StartNewDocumentCreationAsync with the creation form shown;
 * otherwise the result goes to the multiple-file upload process, which calls back into
 * InitializeAndUploadSingleFile to create records without the form and without interaction. Before
 * a record is created the keyword and file type are prefilled from the file, and ApplyDefaults
 * attaches a stream provider for it.
 */
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Storage;
using DorvaLin.Core.Base.Availability;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.ViewModel.Command.Parameter;
using DorvaLin.Core.DSL.ViewModel.Data.Stream;
using DorvaLin.Core.DSL.ViewModel.Service.FileOpening;
using DorvaLin.Core.Framework.Command.Parameter;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Initializer;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Framework.Widget;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Command.Handler
{
  /// <summary>
  /// Record creation itself goes through the inherited CreateRecord, with NewFileCommandParameters
  /// as the parameter type.
  /// </summary>
  public abstract class NewFileUploadCommandHandler : NewCommandHandlerBase<NewFileCommandParameters>
  {
    /// <summary>
    /// Receives the picked result when it does not hold exactly one file and drives creation
    /// through a callback.
    /// </summary>
    private readonly IMultipleFileUploadProcess _multipleFileUploadProcess;
    protected readonly ICrossFilePicker FilePicker;

    /// <summary>
    /// Fixed to true for handlers derived from this class unless one overrides it again.
    /// </summary>
    public override bool AllowRepeatedExecution
    {
      get { return true; }
    }

    protected NewFileUploadCommandHandler(INavigationService navigationService, ICoreDataObjectFactory coreDataObjectFactory,
      IDataObjectRepository dataObjectRepository, IObjectTypeDefinitionRepository objectTypeDefinitionRepository,
      IMainThreadDispatcher mainThreadDispatcher, IWindowManager windowManager, IDataObjectInitializerFactory dataObjectInitializerFactory,
      IAvailabilitySet availabilitySet, ICrossFilePicker filePicker, IMultipleFileUploadProcess multipleFileUploadProcess)
      : base(navigationService, coreDataObjectFactory, dataObjectRepository, objectTypeDefinitionRepository, mainThreadDispatcher, windowManager, dataObjectInitializerFactory, availabilitySet)
    {
      FilePicker = filePicker;
      _multipleFileUploadProcess = multipleFileUploadProcess;
    }

    protected async override Task ExecuteAsync(IFormViewModel sourceForm, WidgetViewModel sourceWidget)
    {
      // With no parameters set, the picker allows every mode (FilePickMode.All).
      await ExecuteAsync(sourceForm, Parameters, Parameters?.FilePickMode ?? FilePickMode.All);
    }

    protected abstract Task<FilePickerResult> PickFile(FilePickMode allowedMode = FilePickMode.All);

    protected async Task ExecuteAsync(IFormViewModel sourceForm, NewFileCommandParameters parameters, FilePickMode filePickMode)
    {
      // When archive document creation is unavailable, an error dialog asking for an internet
      // connection is shown and nothing is picked or created.
      if (!AvailabilitySet.ArchiveDocumentCreationAvailable)
      {
        await WindowManager.ShowDialogAsync(Strings.ErrorTitle, Strings.ErrorMessageRequireInternetConnection);
        return;
      }
      // A result whose mode is External already arrived with the parameters, so the picker is
      // skipped; any other mode, or no result at all, opens PickFile with the requested mode.
      var file = parameters?.FilePickerResult?.FilePickMode == FilePickMode.External ? parameters.FilePickerResult : await PickFile(filePickMode);
      // A null result ends the command silently.
      if (file == null)
        return;
      // One file leads to interactive creation with the form; two or more, and also zero, go to
      // the batch process.
      if (file.Files.Count() == 1)
        await StartNewDocumentCreationAsync(file, sourceForm, parameters, true);
      else
        await _multipleFileUploadProcess.SaveMultipleDocument(sourceForm, parameters, file, InitializeAndUploadSingleFile);
    }

    /// <summary>
    /// Callback for the batch process: casts the CommandParameters it receives back to
    /// NewFileCommandParameters and creates the record with no form, no interaction and the
    /// process's cancellation source.
    /// </summary>
    private async Task<ICoreDataObject> InitializeAndUploadSingleFile(IFormViewModel sourceForm, CommandParameters parameters,
      FilePickerResult filePickerResult, System.Threading.CancellationTokenSource cancellationTokenSource)
    {
      return await StartNewDocumentCreationAsync(filePickerResult, sourceForm, (NewFileCommandParameters)parameters, false, interactive: false, cancellationTokenSource: cancellationTokenSource);
    }

    private async Task<ICoreDataObject> StartNewDocumentCreationAsync(FilePickerResult filePickerResult,
      IFormViewModel sourceForm, NewFileCommandParameters parameters, bool showCreationForm,
      bool interactive = true, System.Threading.CancellationTokenSource cancellationTokenSource = null)
    {
      // Null parameters are replaced by a fresh instance; a caller's object is modified in place,
      // so when one parameters object is reused across files, each call overwrites the previous
      // FilePickerResult and field values.
      parameters = parameters ?? new NewFileCommandParameters();
      parameters.FilePickerResult = filePickerResult;
      // Both the file result and the prefilled fields are set on parameters before CreateRecord
      // receives them.
      InitializeFields(filePickerResult, parameters);
      return await CreateRecord(sourceForm, parameters, showCreationForm, interactive, cancellationTokenSource);
    }

    /// <summary>
    /// Uses the archive document initializer set; the parameters argument is not consulted.
    /// </summary>
    internal override IDataObjectInitializerCollection CreateDataObjectInitializers(ObjectType objectType, IFormViewModel sourceForm, NewCommandParameters parameters)
    {
      return DataObjectInitializerFactory.CreateArchiveDocumentInitializers(objectType, sourceForm);
    }

    protected async override Task ApplyDefaults(ICoreDataObject coreDataObject, IFormViewModel sourceForm, NewFileCommandParameters parameters)
    {
      // Only a SavingDataObject can take a stream provider; for any other wrapped object, or null
      // parameters, the method returns before even the base defaults are applied.
      var dataObject = coreDataObject.WrappedDataObject as SavingDataObject;
      if (dataObject == null || parameters == null)
        return;
      await base.ApplyDefaults(coreDataObject, sourceForm, parameters);
      // The provider wraps SingleFile of the stored picker result, so this relies on
      // FilePickerResult having been set first.
      dataObject.StreamProvider = new GenericFileStreamProvider(parameters.FilePickerResult.SingleFile);
    }

    private static void InitializeFields(FilePickerResult filePickerResult, NewFileCommandParameters parameters)
    {
      // Keeps values a caller already supplied; only the keyword and file type entries are set or
      // replaced.
      if (parameters.InitialFieldValues == null)
        parameters.InitialFieldValues = new System.Collections.Generic.Dictionary<FieldName, object>();
      ICrossPlatformFile file = filePickerResult.SingleFile;
      // An empty or null file name leaves the keyword untouched.
      if (!string.IsNullOrEmpty(file.Name))
        parameters.InitialFieldValues[FieldNames.Keyword] = file.GetNameWithoutExtension();
      string fileType = file.GetGwFileType();
      // Likewise, an empty result from GetGwFileType adds no file type entry.
      if (!string.IsNullOrEmpty(fileType))
        parameters.InitialFieldValues[FieldNames.Document.FileType] = fileType;
    }

    internal override ObjectType GetObjectType(IFormViewModel sourceForm)
    {
      // Null, rather than an exception, when no Document object type is defined.
      return ObjectTypeDefinitionRepository.TryGetObjectType(ObjectTypeNames.Document, out ObjectType type) ? type : null;
    }
  }
}
