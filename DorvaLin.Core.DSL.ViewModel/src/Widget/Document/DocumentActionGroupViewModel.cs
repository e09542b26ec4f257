/*
 * Builds and keeps current the list of actions (download and open, open, download and edit, edit,
 * save, discard, and two progress placeholders) for the document record that is the primary item
 * of a widget's context. ApplyContext reads that record, gets read-only and checked-out file
 * handles from the document file service, creates all eight actions hidden, and then computes
 * their visibility in the background. File state events, keyword changes and the form being shown
 * again each rerun UpdateActionStates. That method chooses what is visible from the link type,
 * whether there is an archive, the transfer state, the lock state and whether editing is enabled.
 * Opening, editing and saving share one semaphore, so a second tap while one of them runs is
 * dropped, and they also share one cancellation source that unload cancels.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Extensions;
using VelreRa.Logging;
using LorleRix.DomainEntity;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.DSL.Model.Widget.Definition.Document;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Imaging;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Context.Item;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Loader;
using DorvaLin.Core.Framework.Layout.Dialog;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Storage.Files.Document;
using DorvaLin.Core.Base.Utils;
using FileDownloadState = DorvaLin.Core.Storage.Files.Document.DocumentFileDownloadState;
using DorvaLin.Core.Storage.Common;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Document
{
   public sealed class DocumentActionGroupViewModel : WidgetViewModel<IDocumentActionGroupDefinition>
   {
      private readonly ISystemServices _systemServices;
      private readonly IWindowManager _windowManager;
      private readonly IDocumentFileService _documentFileService;
      private readonly IDataObjectRepository _dataObjectRepository;
      private readonly ISession _session;
      private readonly ICoreDataObjectFactory _coreDataObjectFactory;
      private readonly IDeviceInfoProvider _deviceInfoProvider;
      private readonly ISettings _settings;
      private readonly IDocumentFileEditStrategy _documentFileEditStrategy;
      private readonly IFeatureSet _featureSet;
      private readonly ITaskExecutor _taskExecutor;
      private readonly IImageProviders _imageProviders;
      private readonly IMainThreadDispatcher _mainThreadDispatcher;
      /// <summary>
      /// Single-slot gate for launching, editing and saving; every taker calls WaitAsync(0), so a
      /// call made while another holds it returns at once and does nothing.
      /// </summary>
      private readonly SemaphoreSlim _openDocumentSemaphore = new SemaphoreSlim(1);
      /// <summary>
      /// Its token is passed to download, checkout and save calls; OnUnload cancels it only when a
      /// download is running.
      /// </summary>
      private readonly CancellationTokenSource _cancellationTokenSource;

      private IContext _context;
      private ICoreField _keywordField;
      private IDocumentFile _readOnlyFile;
      private IDocumentFile _checkedOutFile;
      private string _description;

      /// <summary>
      /// True whenever the read-only file is not in the Downloaded state, which includes having no
      /// read-only handle, because the state then defaults to NotDownloaded.
      /// </summary>
      private bool OpenableButNotDownloaded => !ReadonlyFileDownloaded;
      /// <summary>
      /// Requires both the recorded Downloaded state and an existing local file; because of
      /// short-circuiting, the file system is only queried when the state already says Downloaded.
      /// </summary>
      private async Task<bool> OpenableAndDownloaded() => ReadonlyFileDownloaded && await ReadonlyFileExists();
      /// <summary>
      /// All three must hold: the checked-out copy is Downloaded, it exists locally, and the
      /// current user holds the lock; any one missing hides Edit and Save.
      /// </summary>
      private async Task<bool> EditableAndDownloaded() => CheckedOutFileDownloaded && await CheckedOutFileExists() && LockState == FileLockState.LockedByCurrentUser;
      private bool Discardable => LockState == FileLockState.LockedByCurrentUser;
      /// <summary>
      /// Offered only when nobody holds the lock; if the current user holds it but the copy is not
      /// local, this and EditableAndDownloaded are both false, and only Discard remains.
      /// </summary>
      private bool EditableButNotDownloaded => !CheckedOutFileDownloaded && LockState == FileLockState.NotLocked;
      private async Task<bool> ReadonlyFileExists() => await _readOnlyFile.File.ExistsAsync();
      private async Task<bool> CheckedOutFileExists() => await _checkedOutFile.File.ExistsAsync();
      private bool ReadonlyFileDownloaded => ReadOnlyFileDownloadState == FileDownloadState.Downloaded;
      private bool CheckedOutFileDownloaded => CheckedOutFileDownloadState == FileDownloadState.Downloaded;
      /// <summary>
      /// A null handle reads as NotDownloaded, so these states can be read before
      /// InitializeDocumentFiles has run.
      /// </summary>
      internal FileDownloadState ReadOnlyFileDownloadState => _readOnlyFile?.DownloadState ?? FileDownloadState.NotDownloaded;
      internal FileDownloadState CheckedOutFileDownloadState => _checkedOutFile?.DownloadState ?? FileDownloadState.NotDownloaded;
      /// <summary>
      /// The record's checkout user description is the only source of lock information in this
      /// class.
      /// </summary>
      private string CheckoutUser => CoreDataObject[(FieldName)"CHECKOUTUSERDESCRIPTION"].GetValue<string>();
      /// <summary>
      /// An empty or missing checkout user means NotLocked; otherwise the value is compared with
      /// the session owner's display name ignoring letter case, so names that differ only in case
      /// count as the current user.
      /// </summary>
      internal FileLockState LockState
      {
         get
         {
            if (string.IsNullOrEmpty(CheckoutUser))
               return FileLockState.NotLocked;

            return CheckoutUser.Equals(_session.Owner.DisplayName, StringComparison.OrdinalIgnoreCase)
               ? FileLockState.LockedByCurrentUser : FileLockState.LockedByOtherUser;
         }
      }
      /// <summary>
      /// Downloading counts for either file, while uploading is only tracked for the checked-out
      /// copy, which is the one saved back.
      /// </summary>
      private bool IsDownloading => (ReadOnlyFileDownloadState == FileDownloadState.Downloading)
         || (CheckedOutFileDownloadState == FileDownloadState.Downloading);
      private bool IsUploading => CheckedOutFileDownloadState == FileDownloadState.Uploading;
      /// <summary>
      /// Null when the context has no primary item carrying a data object; most members below
      /// dereference it unchecked and so rely on ApplyContext having passed its document check.
      /// </summary>
      private ICoreDataObject CoreDataObject => _context.TryGetPrimary(out IContextItemWithDataObject item) ? item.DataObject : null;
      // The favourite flag is kept on the wrapped record (DataObjectFavorizer sets it there).
      private bool IsFavorite => CoreDataObject.WrappedDataObject.IsFavorite;

      public DocumentActions Actions { get; }
      public bool IsGroup => BaseDefinition is IDocumentActionGroupDefinition;
      public string Title => _keywordField?.GetValue<string>() ?? string.Empty;
      public string Description
      {
         get { return _description; }
         set
         {
            _description = value;
            OnPropertyChanged(nameof(Description));
         }
      }
      public ICrossImage Icon { get; private set; }
      /// <summary>
      /// The icon shows only for archive files or external links, never while the read-only handle
      /// is still unloaded.
      /// </summary>
      public bool IsIconVisible => _readOnlyFile != null && (_readOnlyFile.IsArchiveFile || _readOnlyFile.IsExternalLink);
      /// <summary>
      /// Checked in order: locked by someone else gives the formatted text with their name; locked
      /// by the current user gives the local-edit text when the copy is Downloaded and the
      /// other-device text when it is NotDownloaded; any other state, such as Downloading or
      /// Uploading, gives an empty string.
      /// </summary>
      public string SublabelText
      {
         get
         {
            if (LockState == FileLockState.LockedByOtherUser)
               return string.Format(Strings.DocumentIsEditedByOtherUser, CheckoutUser);

            if (LockState == FileLockState.LockedByCurrentUser)
            {
               if (CheckedOutFileDownloadState == FileDownloadState.Downloaded)
                  return Strings.DocumentIsEditedByCurrentUser;

               if (CheckedOutFileDownloadState == FileDownloadState.NotDownloaded)
                  return Strings.DocumentIsEditedByCurrentUserOnAnOtherDevice;
            }

            return string.Empty;
         }
      }
      /// <summary>
      /// All three must hold, so the sublabel stays hidden until the checked-out handle is loaded,
      /// even if the lock text is already non-empty.
      /// </summary>
      public bool IsSublabelVisible => _featureSet.DocumentEditing.IsAvailable && !string.IsNullOrEmpty(SublabelText) && _checkedOutFile != null;
      private bool TypeFieldValueMissing => string.IsNullOrEmpty(CoreDataObject[FieldNames.Document.Type].GetValue<string>());

      public DocumentActionGroupViewModel(ISystemServices systemServices, IWindowManager windowManager,
         IDocumentFileService documentFileService, IDataObjectRepository dataObjectRepository, ISession session,
         ICoreDataObjectFactory coreDataObjectFactory, IDeviceInfoProvider deviceInfoProvider, ISettings settings,
         IDocumentFileEditStrategy documentFileEditStrategy, IFeatureSet featureSet, ITaskExecutor taskExecutor,
         IImageProviders imageProviders, IMainThreadDispatcher mainThreadDispatcher)
      {
         _systemServices = systemServices;
         _windowManager = windowManager;
         _documentFileService = documentFileService;
         _dataObjectRepository = dataObjectRepository;
         _session = session;
         _coreDataObjectFactory = coreDataObjectFactory;
         _deviceInfoProvider = deviceInfoProvider;
         _settings = settings;
         _documentFileEditStrategy = documentFileEditStrategy;
         _featureSet = featureSet;
         _taskExecutor = taskExecutor;
         _imageProviders = imageProviders;
         _mainThreadDispatcher = mainThreadDispatcher;
         Actions = new DocumentActions(mainThreadDispatcher);
         _cancellationTokenSource = new CancellationTokenSource();
      }

      /// <summary>
      /// Order matters: the file handles must be loaded before actions are created and updated,
      /// because UpdateActionStates dereferences _readOnlyFile without a null check.
      /// </summary>
      public override async Task ApplyContext(IContext context)
      {
         await base.ApplyContext(context);
         _context = context;

         // Any context without a primary data object, or whose object type is not a document,
         // leaves the view model with no files or actions.
         if (CoreDataObject == null || (UpperCaseString)CoreDataObject.ObjectTypeName != ObjectTypeNames.Document)
            return;

         SetupFields();

         var dataObjectForFileLoad = CoreDataObject;
         // When the record lacks a type value, a fresh uncached copy is fetched for loading the
         // files only; _context and CoreDataObject still point at the original record.
         if (TypeFieldValueMissing)
            dataObjectForFileLoad = await GetCoreDataObjectAsync();

         await InitializeDocumentFiles(dataObjectForFileLoad);
         // Automatic download of the readonly file was removed, as we cannot be sure that the document is either referred using an archive or an
         // external link. By not downloading the file by default, we can ensure less use of unwanted bandwidth.

         CreateActions();
         UpdateDescription();

         // Runs without being awaited, so ApplyContext returns while every action is still hidden,
         // as CreateAndAddAction left it.
         _taskExecutor.Forget(InitiateActions);

         OnPropertyChanged(nameof(IsIconVisible));
         OnPropertyChanged(nameof(IsSublabelVisible));
         OnPropertyChanged(nameof(SublabelText));
      }

      /// <summary>
      /// Visibility is computed first because the parameter handler below chooses which command to
      /// run by reading the actions' Visibility.
      /// </summary>
      private async Task InitiateActions()
      {
         await UpdateActionStates();
         await HandleDocumentActionGroupParameters();
      }

      private async Task HandleDocumentActionGroupParameters()
      {
         // No owner form, no parameter, or a parameter with no action all lead to an early return.
         var documentAction = OwnerForm?.Parameters.GetParameter<DocumentActionGroupParameter>()?.DocumentAction;
         if (!documentAction.HasValue)
            return;

         switch (documentAction.Value)
         {
            case DocumentAction.Open:
               // Prefers the direct action, then the download variant; if neither is visible, for
               // example for a record without an archive, an unknown-error dialog is shown.
               if (_actionOpen.Visibility)
                  await _actionOpen.TapCommand.ExecuteAsync(null);
               else if (_actionDownloadAndOpen.Visibility)
                  await _actionDownloadAndOpen.TapCommand.ExecuteAsync(null);
               else
                  await _windowManager.ShowDialogAsync(Strings.ErrorTitle, Strings.ErrorMessageUnknownError);
               break;

            case DocumentAction.Edit:
               // Same fallback as Open: a locked-by-other document has neither edit action
               // visible, so it ends in the error dialog.
               if (_actionEdit.Visibility)
                  await _actionEdit.TapCommand.ExecuteAsync(null);
               else if (_actionDownloadAndEdit.Visibility)
                  await _actionDownloadAndEdit.TapCommand.ExecuteAsync(null);
               else
                  await _windowManager.ShowDialogAsync(Strings.ErrorTitle, Strings.ErrorMessageUnknownError);
               break;
         }
      }

      public override void OnShownAgain()
      {
         base.OnShownAgain();

         // Both handles exist only after ApplyContext has loaded them; before that there is
         // nothing to refresh.
         if (_readOnlyFile is null || _checkedOutFile is null)
            return;

         UpdateActionStates().Forget();
      }

      /// <summary>
      /// Detaches every handler this class attached, so a file handle outliving the widget no
      /// longer calls back into it.
      /// </summary>
      public override void OnUnload()
      {
         base.OnUnload();
         if (_keywordField != null)
            _keywordField.ValueChanged -= KeywordFieldChanged;
         // Cancelling happens only during a download; the same source is never replaced
         // afterwards.
         if (IsDownloading)
            _cancellationTokenSource.Cancel();
         if (_readOnlyFile != null)
            _readOnlyFile.StateChanged -= StateChanged;
         if (_checkedOutFile != null)
            _checkedOutFile.StateChanged -= StateChanged;
      }

      /// <summary>
      /// Any exception from the uncached load falls back to the context's own record, so
      /// ApplyContext never fails here.
      /// </summary>
      private async Task<ICoreDataObject> GetCoreDataObjectAsync()
      {
         try
         {
            return await _dataObjectRepository.GetAsync(CoreDataObject.ObjectType, CoreDataObject.GGUID, new DataLoadingOptions().WithCachedLoading(false));
         }
         catch (Exception)
         {
            return CoreDataObject;
         }
      }

      /// <summary>
      /// A local checked-out copy that is Downloaded while the record shows no checkout user is
      /// deleted during file initialization.
      /// </summary>
      private async Task CleanUpCheckedOutFileIfShouldNotBeDownloaded()
      {
         if (LockState == FileLockState.NotLocked && CheckedOutFileDownloaded)
            await _checkedOutFile.DeleteAsync();
      }

      private void SetupFields()
      {
         if (CoreDataObject == null)
            return;

         _keywordField = CoreDataObject[(FieldName)"KEYWORD"];
         _keywordField.ValueChanged += KeywordFieldChanged;

         // The icon comes from the record's generated summary, not from the file handles.
         Icon = _imageProviders.GetIconImage(CoreDataObject.GenerateSummary().Icon, IconImageOptions.Default);

         OnPropertyChanged(nameof(Title));
      }

      /// <summary>
      /// A keyword change refreshes the title and description and reruns visibility without
      /// awaiting it.
      /// </summary>
      private void KeywordFieldChanged(object sender, ValueChangedEventArgs eventArgs)
      {
         UpdateDescription();
         UpdateActionStates().Forget();
         OnPropertyChanged(nameof(Title));
      }

      private void StateChanged(FileDownloadState state)
      {
         UpdateActionStates().Forget();
      }

      private void UpdateDescription()
      {
         Description = FormatDescription();
      }

      /// <summary>
      /// Describes the checked-out copy while the current user holds the lock, otherwise the
      /// read-only file; it is empty unless that file is an archive with a known size, and
      /// otherwise gives the file type followed by the size formatted for the device culture.
      /// </summary>
      private string FormatDescription()
      {
         var documentFile = LockState == FileLockState.LockedByCurrentUser ? _checkedOutFile : _readOnlyFile;

         if (documentFile == null || !documentFile.IsArchiveFile || !documentFile.FileSize.HasValue)
            return string.Empty;

         return $"{documentFile.FileType}, {FileUtils.FormatFileSize(documentFile.FileSize.Value, _deviceInfoProvider.FormatCulture)}";
      }

      /// <summary>
      /// Reloading the form refreshes the record, so LockState and the sublabel reflect a checkout,
      /// check-in or discard just done.
      /// </summary>
      private async Task ReloadOwnerForm()
      {
         if (OwnerForm == null)
            return;

         await OwnerForm?.ReloadAsync();

         OnPropertyChanged(nameof(IsSublabelVisible));
         OnPropertyChanged(nameof(SublabelText));
      }

      /// <summary>
      /// Handlers are detached from old handles before replacing them, since CheckinDocument calls
      /// this again and would otherwise leave StateChanged attached to stale handles.
      /// </summary>
      private async Task InitializeDocumentFiles(ICoreDataObject coreDataObject)
      {
         if (_readOnlyFile != null)
            _readOnlyFile.StateChanged -= StateChanged;

         _readOnlyFile = await _documentFileService.GetReadOnlyFileAsync(coreDataObject);
         _readOnlyFile.StateChanged += StateChanged;

         if (_checkedOutFile != null)
            _checkedOutFile.StateChanged -= StateChanged;

         _checkedOutFile = await _documentFileService.GetCheckedOutFileAsync(coreDataObject);
         // The cleanup runs before StateChanged is attached to the new checked-out handle.
         await CleanUpCheckedOutFileIfShouldNotBeDownloaded();
         _checkedOutFile.StateChanged += StateChanged;

         OnPropertyChanged(nameof(Icon));

         UpdateDescription();
      }

      private async Task LaunchDocument()
      {
         await LaunchDocument(LaunchArchiveFile);
      }

      private async Task LaunchDocumentWithAppChooser()
      {
         await LaunchDocument(LaunchArchiveFileWithAppChooser);
      }

      /// <summary>
      /// Tap and long tap differ only in the strategy passed here; external links bypass it and
      /// open the URL.
      /// </summary>
      private async Task LaunchDocument(Action launchArchiveFileStrategy)
      {
         if (!await _openDocumentSemaphore.WaitAsync(0))
            return;

         try
         {
            if (_readOnlyFile.IsExternalLink)
            {
               LaunchExternalUrl();
               return;
            }

            await TryLaunchArchiveFile(launchArchiveFileStrategy);
         }
         finally
         {
            _openDocumentSemaphore.Release();
         }
      }

      private void LaunchExternalUrl()
      {
         _systemServices.OpenUrl(_readOnlyFile.ExternalLink);
      }

      /// <summary>
      /// Downloads the read-only file under the form's progress display when it is not yet
      /// Downloaded, then launches only if afterwards it is both Downloaded and present locally.
      /// </summary>
      private async Task TryLaunchArchiveFile(Action launchAction)
      {
         if (OpenableButNotDownloaded)
         {
            await OwnerForm.ExecuteWithProgressAsync(async () =>
            {
               await _documentFileService.DownloadAsync(_readOnlyFile, _cancellationTokenSource.Token);
            });
         }

         if (await OpenableAndDownloaded())
            launchAction();
      }

      private void LaunchArchiveFile()
      {
         // The launch result is not observed here; only the app-chooser variant reports a failed
         // launch.
         _systemServices.LaunchFileAsync(_readOnlyFile.File, false).Forget();
      }

      private void LaunchArchiveFileWithAppChooser()
      {
         LaunchArchiveFileWithAppChooserAsync().Forget();
      }

      private async Task LaunchArchiveFileWithAppChooserAsync()
      {
         // A false result from the launcher shows the dialog about no external app being able to
         // open the file.
         if (!await _systemServices.LaunchFileAsync(_readOnlyFile.File, true))
            await _windowManager.ShowDialogAsync(Strings.ErrorTitle, Strings.ErrorMessageNoExternalAppToOpenFile);
      }

      /// <summary>
      /// Network and server checks come before the semaphore, so the connection dialog appears even
      /// while another operation holds the gate.
      /// </summary>
      private async Task DownloadAndEditDocument(bool displayAppChooser = false)
      {
         if (!_deviceInfoProvider.NetworkConnectionAvailable || !_deviceInfoProvider.ConnectionToTheServerAvailable)
         {
            await _windowManager.ShowDialogAsync(Strings.ErrorTitle, Strings.ErrorMessageRequireInternetConnection);
            return;
         }

         if (!await _openDocumentSemaphore.WaitAsync(0))
            return;

         try
         {
            // Checkout runs only when the document is unlocked and the copy is not local; the edit
            // below then runs only if checkout left an editable, present copy.
            if (EditableButNotDownloaded)
               await OwnerForm.ExecuteWithProgressAsync(CheckoutDocument);

            if (await EditableAndDownloaded())
               await _documentFileEditStrategy.InitialEditDocumentAsync(_checkedOutFile, displayAppChooser);
         }
         finally
         {
            _openDocumentSemaphore.Release();
         }
      }

      /// <summary>
      /// Unlike DownloadAndEditDocument, this path has no connection check and calls
      /// EditDocumentAsync rather than InitialEditDocumentAsync.
      /// </summary>
      private async Task EditDocument(bool displayAppChooser = false)
      {
         if (!await _openDocumentSemaphore.WaitAsync(0))
            return;

         try
         {
            if (await EditableAndDownloaded())
               await _documentFileEditStrategy.EditDocumentAsync(_checkedOutFile, displayAppChooser);
         }
         finally
         {
            _openDocumentSemaphore.Release();
         }
      }

      /// <summary>
      /// The form is reloaded before visibility is updated, so the new lock owner read through
      /// LockState already applies.
      /// </summary>
      private async Task CheckoutDocument()
      {
         await _documentFileEditStrategy.CheckoutDocumentAsync(_checkedOutFile, _cancellationTokenSource.Token);

         await ReloadOwnerForm();
         await UpdateActionStates();
      }

      private async Task SaveDocument()
      {
         // Saving needs both a network and a server connection; without them a dialog is shown and
         // nothing is checked in.
         if (!_deviceInfoProvider.NetworkConnectionAvailable || !_deviceInfoProvider.ConnectionToTheServerAvailable)
         {
            await _windowManager.ShowDialogAsync(Strings.ErrorTitle, Strings.ErrorMessageRequireInternetConnection);
            return;
         }

         if (!await _openDocumentSemaphore.WaitAsync(0))
            return;

         try
         {
            if (await EditableAndDownloaded())
               await OwnerForm.ExecuteWithProgressAsync(CheckinDocument);
         }
         finally
         {
            _openDocumentSemaphore.Release();
         }
      }

      /// <summary>
      /// A copy that is not writable stops the check-in with a hint dialog; a
      /// DocumentEditingAbortedException is logged and also stops it, while other exceptions
      /// propagate to the caller.
      /// </summary>
      private async Task CheckinDocument()
      {
         if (!await _checkedOutFile.File.IsWritableAsync())
         {
            await _windowManager.ShowDialogAsync(Strings.DialogHintTitle, Strings.DocumentActionFileCannotBeDeleted);
            return;
         }

         try
         {
            await _documentFileEditStrategy.SaveDocumentAsync(_checkedOutFile, _cancellationTokenSource.Token);
         }
         catch (DocumentEditingAbortedException ex)
         {
            Logger.Warn("Document saving failed", ex);
            return;
         }

         await ReloadOwnerForm();
         if (ShouldUpdateCommentField)
            await UpdateCommentField();
         // Files are reinitialized from the reloaded record so the handles, description and
         // cleanup match the state after check-in.
         await InitializeDocumentFiles(CoreDataObject);
         await UpdateActionStates();
      }

      /// <summary>
      /// True only when automatic versioning is on and the comment does not already equal the
      /// automatic-edit text, which avoids rewriting an identical comment on every save.
      /// </summary>
      private bool ShouldUpdateCommentField =>
         CoreDataObject[FieldNames.Document.AutoVersion].GetValue<bool>() && !Strings.DocumentActionAutomaticEditComment.Equals(CoreDataObject[FieldNames.Document.Comment].GetValue<string>());

      /// <summary>
      /// A clone made for editing is what gets changed and stored, leaving the displayed record to
      /// be refreshed by the next reload.
      /// </summary>
      private async Task UpdateCommentField()
      {
         var dataObject = _coreDataObjectFactory.CloneForEditing(CoreDataObject);
         dataObject[FieldNames.Document.Comment].SetValue(Strings.DocumentActionAutomaticEditComment);

         await _dataObjectRepository.UpdateAsync(dataObject);
      }

      /// <summary>
      /// Unlike open, edit and save, this path takes no semaphore and does no connection check.
      /// </summary>
      public async Task DiscardDocumentEdit()
      {
         await _documentFileService.DiscardEdit(CoreDataObject.GGUID, _checkedOutFile);

         await ReloadOwnerForm();
         await UpdateActionStates();
      }

      /// <summary>
      /// The order of the Add calls fixes the list order; actions that load a file use the tap for
      /// the default launch and the long tap for the app chooser.
      /// </summary>
      private void CreateActions()
      {
         using (Actions.BatchActionChanges())
         {
            Actions.Clear();

            _actionDownloadAndOpen = CreateAndAddAction(Strings.DocumentActionDownloadAndOpen, LaunchDocument, LaunchDocumentWithAppChooser);
            _actionDownloading = CreateAndAddAction(Strings.DocumentActionDownloading);
            _actionOpen = CreateAndAddAction(Strings.DocumentActionOpen, LaunchDocument, LaunchDocumentWithAppChooser);
            _actionDownloadAndEdit = CreateAndAddAction(Strings.DocumentActionDownloadAndEdit, () => DownloadAndEditDocument(), () => DownloadAndEditDocument(true));
            _actionEdit = CreateAndAddAction(Strings.DocumentActionEdit, () => EditDocument(), () => EditDocument(true));
            _actionSave = CreateAndAddAction(Strings.DocumentActionSaveChanges, SaveDocument);
            _actionUploading = CreateAndAddAction(Strings.DocumentActionUploading);
            _actionDiscard = CreateAndAddAction(Strings.DocumentActionDiscardChanges, DiscardDocumentEdit);
         }
      }

      private DocumentActionViewModel _actionDownloadAndOpen,
         _actionDownloading,
         _actionOpen,
         _actionDownloadAndEdit,
         _actionEdit,
         _actionSave,
         _actionUploading,
         _actionDiscard;

      /// <summary>
      /// Every action starts hidden and only becomes visible through UpdateActionStates.
      /// </summary>
      private DocumentActionViewModel CreateAndAddAction(string title, Func<Task> tapFunction = null, Func<Task> longTapFunction = null)
      {
         var documentActionViewModel = new DocumentActionViewModel(title, new AsyncCommand(tapFunction), _mainThreadDispatcher, new AsyncCommand(longTapFunction)) { Visibility = false };
         Actions.Add(documentActionViewModel);
         return documentActionViewModel;
      }

      /// <summary>
      /// Rules are checked in priority order (external link, no archive, downloading, uploading,
      /// then the normal case). For example, an unlocked, writable archive that is not downloaded
      /// and not a favorite, with editing enabled, shows only Download and Open and Download and
      /// Edit.
      /// </summary>
      private async Task UpdateActionStates()
      {
         using (Actions.BatchActionChanges())
         {
            // We should not show download and edit options for external links
            if (_readOnlyFile.IsExternalLink)
            {
               _actionDownloadAndOpen.Visibility = false;
               _actionDownloading.Visibility = false;
               _actionOpen.Visibility = true;


               _actionDownloadAndEdit.Visibility = false;
               _actionEdit.Visibility = false;

               _actionDiscard.Visibility = false;
               _actionSave.Visibility = false;
               _actionUploading.Visibility = false;

               return;
            }

            // External links should not be available for download, as this is just a bit of data in the ChangedFile field.
            // We should also not show download, open and edit options for documents not containing an archive
            if (!_readOnlyFile.IsArchiveFile)
            {
               _actionDownloadAndOpen.Visibility = false;
               _actionDownloading.Visibility = false;
               _actionOpen.Visibility = false;

               _actionDownloadAndEdit.Visibility = false;
               _actionEdit.Visibility = false;

               _actionDiscard.Visibility = false;
               _actionSave.Visibility = false;
               _actionUploading.Visibility = false;

               return;
            }

            // During any transfer, only the matching progress placeholder is shown, so no command
            // can start a second transfer.
            if (IsDownloading)
            {
               _actionDownloadAndOpen.Visibility = false;
               _actionDownloading.Visibility = true;
               _actionOpen.Visibility = false;

               _actionDownloadAndEdit.Visibility = false;
               _actionEdit.Visibility = false;

               _actionDiscard.Visibility = false;
               _actionSave.Visibility = false;
               _actionUploading.Visibility = false;

               return;
            }

            if (IsUploading)
            {
               _actionDownloadAndOpen.Visibility = false;
               _actionDownloading.Visibility = false;
               _actionOpen.Visibility = false;

               _actionDownloadAndEdit.Visibility = false;
               _actionEdit.Visibility = false;

               _actionDiscard.Visibility = false;
               _actionSave.Visibility = false;
               _actionUploading.Visibility = true;

               return;
            }

            // With a favorite record and offline mode on, Open replaces Download and Open even if
            // not downloaded; tapping it still goes through TryLaunchArchiveFile, which downloads
            // first if needed.
            var offlineAvailable = IsFavorite && _settings.OfflineEnabled.Value;

            _actionDownloadAndOpen.Visibility = OpenableButNotDownloaded && !offlineAvailable;
            _actionDownloading.Visibility = false;
            _actionOpen.Visibility = await OpenableAndDownloaded() || offlineAvailable;

            // Editing needs both the feature and a writable wrapped record; otherwise every
            // edit-related action is hidden.
            if (_featureSet.DocumentEditing.IsAvailable && CoreDataObject.WrappedDataObject.Writable)
            {
               _actionDownloadAndEdit.Visibility = EditableButNotDownloaded;
               _actionEdit.Visibility = await EditableAndDownloaded();

               // Save is offered exactly when Edit is, while Discard depends only on the current
               // user holding the lock.
               _actionSave.Visibility = _actionEdit.Visibility;
               _actionDiscard.Visibility = Discardable;
               _actionUploading.Visibility = false;
            }
            else
            {
               _actionDownloadAndEdit.Visibility = false;
               _actionEdit.Visibility = false;

               _actionSave.Visibility = false;
               _actionDiscard.Visibility = false;
               _actionUploading.Visibility = false;
            }
         }
      }

      /// <summary>
      /// Used only by CheckinDocument to log aborted saves.
      /// </summary>
      private static readonly ILogger Logger = LogManager.Get<DocumentActionGroupViewModel>();
   }
}
