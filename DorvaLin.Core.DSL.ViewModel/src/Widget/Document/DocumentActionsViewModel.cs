/*
 * Drives one document action tile. ApplyContext stores the context, binds to the keyword and
 * file-type fields of the context's primary data object, sets up group parameters and then
 * refreshes state. The lock state comes from comparing the checkout user GUID with the session
 * owner. Launch, edit, checkout and save go through document file objects for a read-only copy and
 * a checked-out copy. When a field, the data object or a file's download state changes, the
 * bindable properties and the action set are re-evaluated. OnUnload detaches the handlers attached
 * in SetupFields and InitializeDocumentFiles and disposes the archive opening hook registration.
 */
namespace DorvaLin.Core.DSL.ViewModel.Widget.Document
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using VelreRa.Extensions;
    using Features.Documents;
    using Features.Documents.Signing;
    using Features.Documents.Signing.Annotator;
    using Features.Documents.Signing.SignaturePad;
    using Features.FileActivation;
    using Framework.Common.Controls;
    using Framework.Common.Imaging;
    using Framework.Common.Threading;
    using Framework.Common.Web.Hosting;
    using Framework.Common.Web.Interop;
    using Framework.Context;
    using Framework.Context.Item;
    using Framework.Data;
    using Framework.Layout;
    using Framework.Layout.Popup;
    using Framework.Widget;
    using Model.Widget.Definition.Document;
    using Resource.ImageProviders;
    using Base.Resource.Strings;
    using Service;
    using Base.Feature;
    using Base.Interface;
    using Base.Interface.DeviceInfo;
    using Base.Session;
    using Base.Setting;
    using Base.Utils;
    using Storage.Files;
    using Storage.Files.Document;
    using Watch;
    using LorleRix.Backend;
    using LorleRix.DomainEntity;
    using static Base.Feature.Exception.ExceptionAssertions;

    public sealed partial class DocumentActionsViewModel : WidgetViewModel, IArchiveDocumentFileOpeningHook
    {
        #region Static fields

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
        private readonly ICrossDispatcher _crossDispatcher;
        private readonly IImageProviders _imageProviders;
        private readonly IStorageItemRepository _storageItemRepository;
        private readonly ICrossDocumentFactory _crossDocumentFactory;
        private readonly IWebViewChannelBuilderFactory _webViewChannelBuilderFactory;
        private readonly IWebHostingSessionFactory _webHostingSessionFactory;
        private readonly ICrossControlFactory _crossControlFactory;
        private readonly ICrossSignaturePadControlFactory _crossSignaturePadControlFactory;
        private readonly IPopupViewModelFactory _popupViewModelFactory;
        private readonly ICrossDocumentAnnotatorFactory _crossDocumentAnnotatorFactory;
        private readonly IBackend _backend;
        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        private readonly IArchiveDocumentFileOpeningService _archiveDocumentFileOpeningService;
        /// <summary>
        /// Owned by this instance and cancelled in OnUnload, but only while a download is in
        /// progress.
        /// </summary>
        private readonly CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Created with an initial count of one, so at most one caller can hold it at a time.
        /// </summary>
        private readonly SemaphoreSlim _openDocumentSemaphore = new SemaphoreSlim(1);

        #endregion

        #region Dynamic fields

        /// <summary>
        /// Set by ApplyContext. Until then, CoreDataObject and every member that reads it resolve
        /// against null.
        /// </summary>
        private IContext _context;
        private ICoreField _keywordField;
        private ICoreField _fileTypeField;
        /// <summary>
        /// Compared case-insensitively with the file type field in OnFileTypeFieldChanged. While
        /// the two match, no form reload is triggered.
        /// </summary>
        private string _knownFileType;
        /// <summary>
        /// Null until InitializeDocumentFiles creates it. Its StateChanged is subscribed there and
        /// removed in OnUnload.
        /// </summary>
        private IDocumentFile _readOnlyFile;
        /// <summary>
        /// Editable counterpart of the read-only copy. It is only created when the lock state
        /// allows editing (see InitializeDocumentFiles).
        /// </summary>
        private IDocumentFile _checkedOutFile;
        /// <summary>
        /// Set to true in OnShownAgain and to false in OnHidden.
        /// </summary>
        private bool _inForeground;
        /// <summary>
        /// Disposed and reset to null in OnUnload, so unloading twice does not dispose it again.
        /// </summary>
        private IDisposable _archiveDocumentFileOpeningHookRegistration;
        /// <summary>
        /// Cached result of IsSignableAsync, refreshed on every UpdateStateAsync.
        /// </summary>
        private bool _signable;

        #endregion

        #region Public interface

        /// <summary>
        /// This is also the only definition kind for which InitiateActions does any setup.
        /// </summary>
        public bool IsGroup => BaseDefinition is IDocumentActionGroupDefinition;

        /// <summary>
        /// A null read-only copy counts as Missing, so this is true before the files exist.
        /// </summary>
        private bool OpenableButNotDownloaded => !ReadonlyFileDownloaded;

        /// <summary>
        /// A signable document is always openable. With document editing, the read-only copy must
        /// be downloaded and the document not locked by someone else. Without it, either copy being
        /// downloaded is enough. Example: editing available, read-only Exists, LockedByOtherUser
        /// gives false.
        /// </summary>
        private async Task<bool> OpenableAndDownloaded()
        {
            var signable = await IsSignableAsync();
            return signable || (_featureSet.DocumentEditing.IsAvailable
                ? ReadonlyFileDownloaded && LockState != FileLockState.LockedByOtherUser
                : CheckedOutFileDownloaded || ReadonlyFileDownloaded);
        }

        /// <summary>
        /// With document editing available, the document is editable either when the current user
        /// holds the lock and the checked-out copy is downloaded, or when it is unlocked and the
        /// read-only copy is downloaded. Without the feature, only a signable document counts as
        /// editable.
        /// </summary>
        private async Task<bool> EditableAndDownloaded()
        {
            var signable = await IsSignableAsync();
            return signable || (_featureSet.DocumentEditing.IsAvailable &&
                (LockState == FileLockState.LockedByCurrentUser && CheckedOutFileDownloaded ||
                LockState == FileLockState.NotLocked && ReadonlyFileDownloaded));
        }

        /// <summary>
        /// Unlike the async checks, this ignores both the editing feature and signability.
        /// </summary>
        private bool EditableButNotDownloaded => !CheckedOutFileDownloaded && LockState == FileLockState.NotLocked;

        /// <summary>
        /// Signable documents report true even when no read-only copy exists. A null copy reports
        /// false.
        /// </summary>
        private async Task<bool> ReadonlyFileExists()
        {
            var signable = await IsSignableAsync();
            return signable || (_readOnlyFile?.Exists ?? false);
        }

        /// <summary>
        /// Same rule as ReadonlyFileExists, applied to the checked-out copy.
        /// </summary>
        private async Task<bool> CheckedOutFileExists()
        {
            var signable = await IsSignableAsync();
            return signable || (_checkedOutFile?.Exists ?? false);
        }

        private bool ReadonlyFileDownloaded => ReadOnlyFileDownloadState == DocumentFileDownloadState.Exists;
        private bool CheckedOutFileDownloaded => CheckedOutFileDownloadState == DocumentFileDownloadState.Exists;

        /// <summary>
        /// Null file objects map to Missing, so callers can compare states without null checks.
        /// </summary>
        internal DocumentFileDownloadState ReadOnlyFileDownloadState => _readOnlyFile?.DownloadState ?? DocumentFileDownloadState.Missing;
        internal DocumentFileDownloadState CheckedOutFileDownloadState => _checkedOutFile?.DownloadState ?? DocumentFileDownloadState.Missing;

        /// <summary>
        /// Read from the current primary data object on each access, not cached.
        /// </summary>
        private string CheckoutUser => CoreDataObject[FieldNames.Document.CheckoutUserDescription].GetValue<string>();
        private GUID CheckoutUserGuid => CoreDataObject[FieldNames.Document.CheckoutUserGuid].GetValue<GUID>();

        /// <summary>
        /// Derived on every read. A null checkout GUID means NotLocked. Otherwise the GUID is
        /// compared with the session owner's: a match gives LockedByCurrentUser, anything else
        /// LockedByOtherUser.
        /// </summary>
        internal FileLockState LockState
        {
            get
            {
                if (CheckoutUserGuid == null)
                    return FileLockState.NotLocked;

                return !CheckoutUserGuid.Equals(_session.Owner.Guid) ? FileLockState.LockedByOtherUser : 
                    FileLockState.LockedByCurrentUser;
            }
        }

        /// <summary>
        /// A null signable file compares as not Downloading, so only the copies that exist can make
        /// this true.
        /// </summary>
        private bool IsDownloading => ReadOnlyFileDownloadState == DocumentFileDownloadState.Downloading ||
                                      CheckedOutFileDownloadState == DocumentFileDownloadState.Downloading ||
                                      _signableDocumentFile?.DownloadState == DocumentFileDownloadState.Downloading;

        /// <summary>
        /// Only the checked-out copy and the signable file are checked, since the read-only copy is
        /// never uploaded here.
        /// </summary>
        private bool IsUploading => CheckedOutFileDownloadState == DocumentFileDownloadState.Uploading ||
                                    _signableDocumentFile?.DownloadState == DocumentFileDownloadState.Uploading;

        private ICoreDataObject CoreDataObject => GetPrimaryCoreDataObject();
        
        /// <summary>
        /// Returns null when there is no context or no primary item carrying a data object. The
        /// comparison with true turns a null-propagated result into false.
        /// </summary>
        private ICoreDataObject GetPrimaryCoreDataObject()
        {
            if (_context?.TryGetPrimary(out IContextItemWithDataObject item) == true)
                return item.DataObject;

            return null;
        }
        
        /// <summary>
        /// False if the data object or its wrapped object is missing.
        /// </summary>
        private bool IsFavorite => CoreDataObject?.WrappedDataObject?.IsFavorite == true;

        /// <summary>
        /// Empty string when the keyword field is not bound yet or its value is null.
        /// </summary>
        public String Title => _keywordField?.GetValue<string>() ?? string.Empty;

        private string _description;

        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even if the value is unchanged.
        /// </summary>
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
        /// Visible only for a read-only copy that is an archive file or an external link.
        /// </summary>
        public bool IsIconVisible =>  _readOnlyFile != null && (_readOnlyFile.IsArchiveFile || _readOnlyFile.IsExternalLink);

        public string SublabelText => GetFileLockStateMessage();

        /// <summary>
        /// Checks in order. Unlocked gives empty. Locked by someone else gives that user's name.
        /// Locked by the current user with the copy downloaded gives the "edited by you" text. With
        /// the copy Missing and no signable file, the text depends on Signable. Other states, such
        /// as Downloading or Uploading, give empty.
        /// </summary>
        private string GetFileLockStateMessage()
        {
            if (LockState == FileLockState.NotLocked)
            {
                return string.Empty;
            }

            if (LockState == FileLockState.LockedByOtherUser)
            {
                return string.Format(Strings.DocumentIsEditedByOtherUser, CheckoutUser);
            }

            if (CheckedOutFileDownloadState == DocumentFileDownloadState.Exists)
                return Strings.DocumentIsEditedByCurrentUser;
            if (CheckedOutFileDownloadState == DocumentFileDownloadState.Missing && _signableDocumentFile == null)
                return Signable ? Strings.DocumentIsBeingSignedByCurrentUserOrEditedOnAnOtherDevice :
                    Strings.DocumentIsEditedByCurrentUserOnAnOtherDevice;

            return string.Empty;
        }

        /// <summary>
        /// Also hidden until the checked-out copy object exists, whatever the lock text would be.
        /// </summary>
        public bool IsSublabelVisible => _featureSet.DocumentEditing.IsAvailable && !string.IsNullOrEmpty(SublabelText) 
                                                                                 && _checkedOutFile != null;

        /// <summary>
        /// Treats both a null and an empty document type as missing.
        /// </summary>
        private bool TypeFieldValueMissing => string.IsNullOrEmpty(CoreDataObject[FieldNames.Document.Type].GetValue<string>());

        /// <summary>
        /// Only stores the dependencies. It creates its own cancellation source and the action
        /// collection, which is tied to the main thread dispatcher. No data is loaded until
        /// ApplyContext.
        /// </summary>
        public DocumentActionsViewModel(
            ISystemServices systemServices,
            IWindowManager windowManager,
            IDocumentFileService documentFileService,
            IDataObjectRepository dataObjectRepository,
            ISession session,
            ICoreDataObjectFactory coreDataObjectFactory,
            IDeviceInfoProvider deviceInfoProvider,
            ISettings settings,
            IDocumentFileEditStrategy documentFileEditStrategy,
            IFeatureSet featureSet,
            ICrossDispatcher crossDispatcher,
            IImageProviders imageProviders,
            IStorageItemRepository storageItemRepository,
            ICrossDocumentFactory crossDocumentFactory,
            IWebViewChannelBuilderFactory webViewChannelBuilderFactory,
            IWebHostingSessionFactory webHostingSessionFactory,
            ICrossControlFactory crossControlFactory,
            ICrossSignaturePadControlFactory crossSignaturePadControlFactory,
            IPopupViewModelFactory popupViewModelFactory,
            ICrossDocumentAnnotatorFactory crossDocumentAnnotatorFactory,
            IBackend backend,
            IMainThreadDispatcher mainThreadDispatcher,
            IArchiveDocumentFileOpeningService archiveDocumentFileOpeningService)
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
            _crossDispatcher = crossDispatcher;
            _imageProviders = imageProviders;
            _storageItemRepository = storageItemRepository;
            _crossDocumentFactory = crossDocumentFactory;
            _webViewChannelBuilderFactory = webViewChannelBuilderFactory;
            _webHostingSessionFactory = webHostingSessionFactory;
            _crossControlFactory = crossControlFactory;
            _crossSignaturePadControlFactory = crossSignaturePadControlFactory;
            _popupViewModelFactory = popupViewModelFactory;
            _crossDocumentAnnotatorFactory = crossDocumentAnnotatorFactory;
            _backend = backend;
            _mainThreadDispatcher = mainThreadDispatcher;
            _archiveDocumentFileOpeningService = archiveDocumentFileOpeningService;

            _cancellationTokenSource = new CancellationTokenSource();
            Actions = new DocumentActions(_mainThreadDispatcher);
        }

        /// <summary>
        /// The order matters. The context must be stored before SetupFields, because CoreDataObject
        /// reads it. The fields must be bound before InitiateActions, because the group setup
        /// writes the keyword field. UpdateState runs last so it sees the final values. A null
        /// context fails the assertion.
        /// </summary>
        public override async Task ApplyContext(IContext context)
        {
            AssertArgumentNotNull(context, nameof(context));

            _context = context;

            SetupFields();

            await InitiateActions();

            await UpdateState();
        }

        /// <summary>
        /// Only action group definitions need setup. Any other definition falls through and does
        /// nothing.
        /// </summary>
        private async Task InitiateActions()
        {
            switch (BaseDefinition)
            {
                case IDocumentActionGroupDefinition _:
                    await HandleDocumentActionGroupParameters();
                    break;
            }
        }

        /// <summary>
        /// The hook registration is started without awaiting, so it may finish after this method
        /// returns. The keyword is read from a freshly loaded data object, while the signable name
        /// is read through CoreDataObject. A signable document is prepared for launch and returns
        /// early, which skips the title, file type and description setup.
        /// </summary>
        private async Task HandleDocumentActionGroupParameters()
        {
            VelreRa.Extensions.TaskExtensions.Forget(UpdateDocumentHookRegistrationAsync());

            var actionGroupDefinition = (IDocumentActionGroupDefinition) BaseDefinition;
            var coreDataObject = await GetCoreDataObjectAsync();

            // Stays null when the definition names no signable field.
            _signableDocumentName = actionGroupDefinition.Signable != null
                ? CoreDataObject.GetValue<string>((FieldName) actionGroupDefinition.Signable)
                : null;

            if (IsSignableFile())
            {
                await _signableDocumentFile.PrepareForLaunchAsync();
                return;
            }

            // Passing title from tile to labels
            if (!string.IsNullOrWhiteSpace(actionGroupDefinition.FieldName))
            {
                var fieldName = (FieldName) actionGroupDefinition.FieldName;
                // A blank keyword falls back to the field name's Name, so the tile never shows an
                // empty title for a configured field.
                var keyword = coreDataObject.GetValue<string>(fieldName);

                _keywordField.Value = string.IsNullOrWhiteSpace(keyword) ? fieldName.Name : keyword;
            }

            // A group definition without a name forces the file type to the archive value.
            if (string.IsNullOrWhiteSpace(actionGroupDefinition.Name))
            {
                _fileTypeField.SetIfValueIsNew(FieldNames.Document.XmArchive);
            }

            UpdateDescription();
        }

        /// <summary>
        /// Skips the refresh until both document copies exist. The refresh itself runs
        /// fire-and-forget.
        /// </summary>
        public override void OnShownAgain()
        {
            _inForeground = true;
            base.OnShownAgain();

            if (_readOnlyFile == null || _checkedOutFile == null)
                return;

            VelreRa.Extensions.TaskExtensions.Forget(UpdateStateAsync());
        }

        public override void OnHidden()
        {
            _inForeground = false;
            base.OnHidden();
        }

        /// <summary>
        /// Sublabel properties are raised synchronously. The rest of the state, including
        /// signability, is refreshed asynchronously.
        /// </summary>
        private void OnCoreDataObjectChanged(object sender, CoreDataObjectEventArgs eventArgs)
        {
            this.OnPropertyChanged(nameof(IsSublabelVisible));
            this.OnPropertyChanged(nameof(SublabelText));

            VelreRa.Extensions.TaskExtensions.Forget(UpdateStateAsync());
        }

        /// <summary>
        /// Signability is recomputed before Actions.Update so the action set sees the new value. At
        /// the end, an offline download is requested for a favorite document that is unlocked, has
        /// a type and has no downloaded checked-out copy. A null copy also counts as Missing.
        /// </summary>
        private async Task UpdateStateAsync()
        {
            OnPropertyChanged(nameof(IsDownloading));

            _signable = await IsSignableAsync();

            OnPropertyChanged(nameof(Signable));

            Actions.Update();
            OnPropertyChanged(nameof(IsGroup));
            OnPropertyChanged(nameof(LockState));
            OnPropertyChanged(nameof(IsSublabelVisible));
            OnPropertyChanged(nameof(SublabelText));

            if (CheckedOutFileDownloadState == DocumentFileDownloadState.Missing 
                && LockState == FileLockState.NotLocked
                && !TypeFieldValueMissing && IsFavorite)
            {
                OfflineCacheQueueManager.RequestFilesDownloadIfNeeded();
            }
        }

        /// <summary>
        /// Loads its own copy of the data object for the registration. The returned registration is
        /// stored when the async lambda completes, so OnUnload can dispose it.
        /// </summary>
        private async Task UpdateDocumentHookRegistrationAsync()
        {
            var coreDataObject = await GetCoreDataObjectAsync();

            _featureSet.DocumentEditing.Unless(
                async () => _archiveDocumentFileOpeningHookRegistration = await _archiveDocumentFileOpeningService.RegisterHookAsync(this, coreDataObject)
            );
        }

        /// <summary>
        /// Each unsubscribe is guarded because SetupFields and InitializeDocumentFiles may have
        /// returned before binding. CoreDataObject is resolved again from the context here.
        /// </summary>
        public override void OnUnload()
        {
            base.OnUnload();

            if (_keywordField != null)
            {
                _keywordField.ValueChanged -= KeywordFieldChanged;
            }
            if (_fileTypeField != null)
            {
                _fileTypeField.ValueChanged -= OnFileTypeFieldChanged;
            }
            if (IsDownloading)
            {
                _cancellationTokenSource.Cancel();
            }
            if (_readOnlyFile != null)
            {
                _readOnlyFile.StateChanged -= StateChanged;
            }
            if (_checkedOutFile != null)
            {
                _checkedOutFile.StateChanged -= StateChanged;
            }
            if (CoreDataObject != null)
            {
                CoreDataObject.Changed -= OnCoreDataObjectChanged;
            }
            if (_archiveDocumentFileOpeningHookRegistration != null)
            {
                _archiveDocumentFileOpeningHookRegistration.Dispose();
                _archiveDocumentFileOpeningHookRegistration = null;
            }
        }

        /// <summary>
        /// Unlike the CoreDataObject property, this fetches from the repository on every call and
        /// wraps the result in a new core data object.
        /// </summary>
        private async Task<ICoreDataObject> GetCoreDataObjectAsync()
        {
            var dataObject = await _dataObjectRepository.GetDataObjectAsync(_context.Primary);
            var coreDataObject = _coreDataObjectFactory.Create(dataObject, _context.PrimaryEntityDefinition);

            return coreDataObject;
        }

        /// <summary>
        /// Returns without binding when the context has no primary data object. In that case the
        /// field members stay null, which the null checks in OnUnload and Title handle.
        /// </summary>
        private void SetupFields()
        {
            if (CoreDataObject == null)
            {
                return;
            }

            _keywordField = CoreDataObject["KEYWORD"];
            _keywordField.ValueChanged += KeywordFieldChanged;
            _fileTypeField = CoreDataObject[FieldNames.Document.FileType];
            _fileTypeField.ValueChanged += OnFileTypeFieldChanged;
            Icon = _imageProviders.GetIconImage(
                CoreDataObject.GenerateSummary().Icon,
                IconImageOptions.Default);

            this.OnPropertyChanged(nameof(Title));
        }

        /// <summary>
        /// A keyword change affects the description, the state and the title, so all three are
        /// refreshed.
        /// </summary>
        private void KeywordFieldChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            UpdateDescription();
            VelreRa.Extensions.TaskExtensions.Forget(UpdateStateAsync());

            this.OnPropertyChanged(nameof(Title));
        }

        /// <summary>
        /// Reloads only when the type really differs and the file is unlocked. Example: a known
        /// "PDF" against a new "pdf" triggers no reload.
        /// </summary>
        private void OnFileTypeFieldChanged(object sender, ValueChangedEventArgs eventArgs)
        {
            if (_fileTypeField == null) return;

            var fileType = _fileTypeField.GetValue<string>();
            if (!string.Equals(_knownFileType, fileType, StringComparison.OrdinalIgnoreCase) && LockState == FileLockState.NotLocked)
            {
                VelreRa.Extensions.TaskExtensions.Forget(HandleFileTypeChangeAsync());
            }
        }

        private async Task HandleFileTypeChangeAsync()
        {
            await ReloadOwnerForm();
        }

        private void StateChanged(DocumentFileDownloadState state)
        {
            VelreRa.Extensions.TaskExtensions.Forget(UpdateStateAsync());
        }

        private void UpdateDescription()
        {
            Description = FormatDescription();
        }

        /// <summary>
        /// Uses the checked-out copy when the current user holds the lock, otherwise the read-only
        /// copy. Returns empty unless the chosen copy is an archive file with a known size. The
        /// result is the file type and the culture-formatted size joined by a comma and a space.
        /// </summary>
        private string FormatDescription()
        {
            var file = LockState == FileLockState.LockedByCurrentUser ? _checkedOutFile : _readOnlyFile;
            if (file == null || !file.IsArchiveFile || !file.FileSize.HasValue)
                return string.Empty;

            var size = FileUtils.FormatFileSize(file.FileSize.Value, _deviceInfoProvider.FormatCulture);
            return $"{file.FileType}, {size}";
        }

        /// <summary>
        /// Both network and server connectivity are required. On failure it shows an error sheet
        /// and returns false without throwing.
        /// </summary>
        private async Task<bool> CheckConnectionAsync()
        {
            var connected = HasConnection;

            if (!connected)
            {
                await _systemServices.DisplayErrorSheetAsync(Strings.XbusinessError,
                    Strings.NetworkConnectionNotAvailableError);
            }

            return connected;
        }

        private bool HasConnection => _deviceInfoProvider.NetworkConnectionAvailable &&
                                      _deviceInfoProvider.ConnectionToTheServerAvailable;

        /// <summary>
        /// Dispatched through the cross dispatcher. It does nothing if the widget is no longer
        /// instantiated. The settings force a local reload by timeout and mark that no refresh will
        /// follow.
        /// </summary>
        private async Task ReloadOwnerForm()
        {
            _crossDispatcher.Run(() =>
            {
                if (IsInstantiated)
                    OwnerViewModel.ReloadFormAsync(false,
                        new ReloadFormSettings(enforceLocalReloadByTimeout: true, willBeRefreshed: false));
            });
        }

        /// <summary>
        /// Returns at once for signable documents. Both copies share one storage path, built from
        /// the document GUID, a unique file name derived from the title and the configured store
        /// folder, and they share one progress watch. Copies that already exist are never replaced.
        /// Only DorvaLinFeatureException and InvalidOperationException are logged before being
        /// rethrown.
        /// </summary>
        private async Task InitializeDocumentFiles(ICoreDataObject coreDataObject, bool checkRemoteUnlock)
        {
            if (IsSignableFile()) return;

            GUID guid;
            string title, folder;

            try
            {
                guid = coreDataObject[FieldNames.Document.Guid].GetValue<GUID>();
                title = _keywordField.GetValue<string>();
                folder = _settings.GetDocumentsStorePath();

                var fileName = FilenameUtils.GetUniqueFileNameForTitle(title);
                var customStoragePath =
                    new CustomStoragePath(guid.ToString(), fileName, folder, _featureSet, _deviceInfoProvider);

                var progressWatch = new ProgressWatch(this);

                // True only when the type parses as PDF and the signed flag is Yes. An empty type
                // gives false without parsing.
                bool IsSignedPdf()
                {
                    var typeString = coreDataObject[FieldNames.Document.Type].GetValue<string>();
                    return !string.IsNullOrEmpty(typeString) &&
                           FileType.Parse(typeString).IsPDF &&
                           coreDataObject[FieldNames.Document.IsSignedPdf].GetValue<YesNoType>() == YesNoType.Yes;
                }

                // Example: with checkRemoteUnlock true and the document unlocked, this copy is
                // skipped. If the document is locked by anyone, or checkRemoteUnlock is false, it
                // is created.
                if (_readOnlyFile == null && !(checkRemoteUnlock && LockState == FileLockState.NotLocked))
                {
                    _readOnlyFile = _documentFileService.CreateDocumentFile(
                        _storageItemRepository,
                        _crossDocumentFactory,
                        customStoragePath,
                        progressWatch,
                        new DocumentVersionDefinition(DocumentVersion.ReadOnly, _featureSet.XViewer.Version401.IsAvailable),
                        _webViewChannelBuilderFactory,
                        _webHostingSessionFactory,
                        _sensitiveSettingsProvider
                    );
                    _readOnlyFile.IsSignedPdf = IsSignedPdf();
                    _readOnlyFile.StateChanged += StateChanged;
                }

                // Example: locked by the current user creates this copy. Unlocked creates it only
                // when checkRemoteUnlock is false. Locked by another user never creates it.
                if (_checkedOutFile == null 
                    && (LockState == FileLockState.LockedByCurrentUser || !checkRemoteUnlock && LockState == FileLockState.NotLocked))
                {
                    _checkedOutFile = _documentFileService.CreateDocumentFile(
                        _storageItemRepository,
                        _crossDocumentFactory,
                        customStoragePath,
                        progressWatch,
                        new DocumentVersionDefinition(DocumentVersion.Editable, _featureSet.XViewer.Version401.IsAvailable),
                        _webViewChannelBuilderFactory,
                        _webHostingSessionFactory,
                        _sensitiveSettingsProvider,
                        isQrSigningVisible: FeatureSet.XSign.QrSigning.IsAvailable ?? false
                    );
                    _checkedOutFile.IsSignedPdf = IsSignedPdf();
                    _checkedOutFile.StateChanged += StateChanged;
                }
            }
            catch (DorvaLinFeatureException e)
            {
                LogHolder.Log.LogError(e, $"Error while initializing document files");
                throw;
            }
            catch (InvalidOperationException e)
            {
                LogHolder.Log.LogError(e, $"Error while initializing document files");
                throw;
            }
        }

        /// <summary>
        /// Archive files and external links are handled only once the read-only copy is in Exists
        /// state. Any other state, including not yet downloaded, launches the read-only copy
        /// directly on the main thread.
        /// </summary>
        private async Task LaunchDocumentAsync()
        {
            // ReSharper disable once SwitchStatementMissingSomeCases
            switch (ReadOnlyFileDownloadState)
            {
                case DocumentFileDownloadState.Exists when _readOnlyFile.IsArchiveFile:
                    await LaunchDocumentAsync(LaunchArchiveFileAsync);
                    break;
                case DocumentFileDownloadState.Exists when _readOnlyFile.IsExternalLink:
                    LaunchExternalUrl();
                    break;
                default:
                    _mainThreadDispatcher.UnsafeThread(() => _readOnlyFile.LaunchDocument());
                    break;
            }
        }

        private async Task LaunchDocumentWithAppChooserAsync()
        {
            await LaunchDocumentAsync(LaunchArchiveFileWithAppChooserAsync);
        }

        /// <summary>
        /// External links win even on this path, so the launch strategy never runs for them.
        /// </summary>
        private async Task LaunchDocumentAsync(Func<Task> launchArchiveFileStrategy)
        {
            if (_readOnlyFile.IsExternalLink)
            {
                LaunchExternalUrl();
                return;
            }

            await TryLaunchArchiveFileAsync(launchArchiveFileStrategy);
        }

        private void LaunchExternalUrl()
        {
            _systemServices.OpenUrl(_readOnlyFile.ExternalLink);
        }

        /// <summary>
        /// With checksum validation, a failed check shows an error sheet. Otherwise the
        /// download-and-launch runs as the non-fatal path, and the method returns without waiting
        /// for the download. Without validation, it waits for an in-progress download to finish.
        /// </summary>
        private async Task TryLaunchArchiveFileAsync(Func<Task> launchAction)
        {
            if (_readOnlyFile == null)
                return;

            if (_readOnlyFile.NeedsChecksumValidation)
            {
                Task Fatal() => _systemServices.DisplayErrorSheetAsync(Strings.XbusinessError, Strings.DocumentChecksumError);
                Task NonFatal() => _readOnlyFile.ExecuteDownloadAsCheckoutIfNeededAsync(
                    _documentFileEditStrategy, _systemServices, _mainThreadDispatcher, _deviceInfoProvider, _backend, launchAction);

                await _readOnlyFile.EnsureValidChecksumAsync(_settings, Fatal, NonFatal);
                return;
            }

            await _readOnlyFile.ExecuteDownloadAsCheckoutIfNeededAsync(
                _documentFileEditStrategy, _systemServices, _mainThreadDispatcher, _deviceInfoProvider, _backend, launchAction);

            if (IsDownloading)
            {
                await WaitForDownloadCompletion();
            }
        }

        /// <summary>
        /// Yielding makes the rest run as a continuation before the launch is dispatched to the
        /// main thread.
        /// </summary>
        private async Task LaunchArchiveFileAsync()
        {
            await Task.Yield();
            _mainThreadDispatcher.UnsafeThread(() => _readOnlyFile.LaunchDocument());
        }

        /// <summary>
        /// Same as LaunchArchiveFileAsync, but passes true so the launch offers an app chooser.
        /// </summary>
        private async Task LaunchArchiveFileWithAppChooserAsync()
        {
            await Task.Yield();
            _mainThreadDispatcher.UnsafeThread(() => _readOnlyFile.LaunchDocument(true));
        }

        /// <summary>
        /// Whether the archive branch applies is decided by the read-only copy, while the download
        /// runs on the checked-out copy. The archive branch continues into EditDocument, which
        /// refreshes state itself. The other branch edits directly and then starts a refresh.
        /// </summary>
        private async Task DownloadAndEditDocument(bool displayAppChooser = false)
        {
            await CheckConnectionAsync(); // we can checkout without internet connection

            if (_readOnlyFile.IsArchiveFile)
            {
                await _checkedOutFile.ExecuteDownloadAsCheckoutIfNeededAsync(_documentFileEditStrategy, _systemServices,
                    _mainThreadDispatcher, _deviceInfoProvider, _backend, () => EditDocument(displayAppChooser));
                return;
            }

            await _checkedOutFile.ExecuteDownloadAsCheckoutIfNeededAsync(_documentFileEditStrategy, _systemServices,
                _mainThreadDispatcher, _deviceInfoProvider, _backend, () => _checkedOutFile.EditAsync(displayAppChooser));

            VelreRa.Extensions.TaskExtensions.Forget(UpdateStateAsync());
        }

        /// <summary>
        /// Shows the archive hint before editing, using the terminal wording on terminal devices.
        /// State is refreshed only after editing returns.
        /// </summary>
        private async Task EditDocument(bool displayAppChooser = false)
        {
            if (_checkedOutFile is ArchiveDocumentFile && !_checkedOutFile.Exists)
            {
                // ... has to be checked out first (see DownloadAndEditDocument)
                return;
            }
            await _checkedOutFile.CheckDocumentWriteStorageAccessAsync(_systemServices, _mainThreadDispatcher);

            if (_checkedOutFile.IsArchiveFile)
            {
                await _systemServices.DisplayTransientMessageAsync(
                    _deviceInfoProvider.IsTerminal
                        ? Strings.OpenArchiveMessageForWinRTTerminal
                        : Strings.OpenArchiveMessage
                );
            }
            await _checkedOutFile.EditAsync(displayAppChooser);

            await UpdateStateAsync();
        }

        /// <summary>
        /// A checked-out copy that is already downloaded is edited directly. Otherwise a checkout
        /// download runs first and continues into editing.
        /// </summary>
        private async Task CheckoutDocument()
        {
            await CheckoutDocument(() => CheckedOutFileDownloaded
                ? EditDocument()
                : _checkedOutFile.ExecuteDownloadAsCheckoutAsync(_documentFileEditStrategy, _systemServices, _mainThreadDispatcher,  _deviceInfoProvider, _backend, () => EditDocument())
            );
        }

        /// <summary>
        /// Only cancellation is caught, and it rolls back the checkout. Any other exception
        /// propagates to the caller.
        /// </summary>
        private async Task CheckoutDocument(Func<Task> checkoutFunc)
        {
            try
            {
                await _crossDispatcher.RunAsync(checkoutFunc);
            }
            catch (OperationCanceledException)
            {
                await _checkedOutFile.CancelCheckoutAsync(_systemServices);
            }
        }

        /// <summary>
        /// Signable documents are saved by running the sign action instead of the edit strategy. A
        /// new offline cache queue manager is built for each save. The state refresh runs only when
        /// the save does not throw.
        /// </summary>
        private async Task SaveDocument()
        {
            if (IsSignableFile())
            {
                var signDocument = ActionsFactory.CreateSignAction();
                await signDocument.ExecuteAsync();
                return;
            }

            await _crossDispatcher.RunAsync(async () =>
            {
                try
                {
                    await _documentFileEditStrategy.SaveDocumentAsync(
                        _checkedOutFile,
                        _dataObjectRepository,
                        _systemServices,
                        _mainThreadDispatcher,
                        _context,
                        _deviceInfoProvider,
                        _backend,
                        new OfflineCacheQueueManager(
                            _featureSet,
                            _settings,
                            _documentFileService,
                            _storageItemRepository,
                            _crossDocumentFactory,
                            _webViewChannelBuilderFactory,
                            _webHostingSessionFactory,
                            _deviceInfoProvider,
                            0,
                            _sensitiveSettingsProvider));
                }
                finally
                {
                    // reverts any background prepare http server changes applied to the file, regardless of success/error in document save process
                    _checkedOutFile.CancelEditAsync();
                }

                VelreRa.Extensions.TaskExtensions.Forget(UpdateStateAsync());
            });
        }

        #endregion

        /// <summary>
        /// When set, it counts toward IsDownloading, IsUploading and the sublabel text, next to the
        /// two document copies.
        /// </summary>
        private SignableDocumentFile _signableDocumentFile;

        private DocumentActionViewModel _actionDownloadAndOpen;

        private DocumentActionViewModel _actionDownloading;

        private DocumentActionViewModel _actionOpen;

        private DocumentActionViewModel _actionDownloadAndEdit;

        private DocumentActionViewModel _actionEdit;

        private DocumentActionViewModel _actionSave;

        private DocumentActionViewModel _actionUploading;

        private DocumentActionViewModel _actionDiscard;

        private DocumentActionViewModel _actionUnlock;

        private DocumentActionViewModel _actionSign;
    }
}
