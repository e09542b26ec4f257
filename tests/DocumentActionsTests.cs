using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DorvaLin.Core.Base;
using DorvaLin.Core.Base.Backend.Caching;
using DorvaLin.Core.Base.Feature;
using DorvaLin.Core.Base.Interface.DeviceInfo;
using DorvaLin.Core.Base.Resource.Strings;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.DSL.Model;
using DorvaLin.Core.DSL.Model.Data;
using DorvaLin.Core.DSL.Model.Widget.Definition.Document;
using DorvaLin.Core.DSL.ViewModel;
using DorvaLin.Core.DSL.ViewModel.Command.ExecutionContext;
using DorvaLin.Core.DSL.ViewModel.Command.Handler.RadialMenu;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.DSL.ViewModel.Service.FilePicking;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Widget.Document;
using DorvaLin.Core.Framework.Command.Result;
using DorvaLin.Core.Framework.Common.Geometry;
using DorvaLin.Core.Framework.Common.Progress;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Common.View;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Data;
using DorvaLin.Core.Framework.Data.Formatting;
using DorvaLin.Core.Framework.Form;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Navigation;
using DorvaLin.Core.Storage.Files;
using DorvaLin.Core.Storage.Files.Document;
using DorvaLin.Core.Storage.Files.Document.Cache;
using DorvaLin.Core.Storage.Files.Document.Strategy;
using DorvaLin.Core.Storage.Files.Offline;
using LorleRix.DomainEntity;
using VelreRa.Storage;
using Xunit;
using DorvaLin.Core.Base.Session;
using StorageSession = DorvaLin.Core.Base.Session.ISession;

namespace DorvaLin.Tests
{
    /// <summary>
    /// The document actions widget (DocumentActionGroupViewModel) as the program builds it: the widget factory constructs it
    /// through the IOC for a DocumentActionGroupDefinition, its records come from the real CoreDataObjectFactory, and its files
    /// from the real DocumentFileService over the real DocumentFileRepository in a temporary folder. The recording task
    /// executor lets a test await the action states that ApplyContext starts without waiting for them.
    /// </summary>
    [Collection("IOC")]
    public class DocumentActionsTests : IDisposable
    {
        private const string CurrentUser = "John Doe";

        private readonly string _folder = Path.Combine(Path.GetTempPath(), "dorvalin-documents-" + Guid.NewGuid().ToString("N"));
        private readonly ObjectTypeDefinitionRepository _definitions = new ObjectTypeDefinitionRepository();
        private readonly CoreDataObjectFactory _factory;
        private readonly ObjectType _documentType;
        private readonly IDocumentViewStorageStrategy _viewStorage;
        private readonly IDocumentCheckoutStorageStrategy _checkoutStorage;
        private readonly List<string> _openedUrls = new List<string>();
        private readonly List<ICrossPlatformFile> _launchedFiles = new List<ICrossPlatformFile>();
        private readonly List<ICrossPlatformFile> _editedFiles = new List<ICrossPlatformFile>();
        private readonly List<object> _dialogs = new List<object>();
        private readonly List<ICrossPlatformFile> _checkedOut = new List<ICrossPlatformFile>();
        private readonly List<object[]> _navigations = new List<object[]>();
        private readonly List<GUID> _discarded = new List<GUID>();
        private Task _actionsStarted = Task.CompletedTask;
        private bool _documentEditing = true;

        public DocumentActionsTests()
        {
            FieldNames.ProductSpecificNamesRepository = new GwProductSpecificNamesRepository();
            _definitions.ConfigureStubObjectTypeDefinitions(new[] { ObjectTypeNames.Document });
            var document = _definitions.ResolveByObjectTypeName(ObjectTypeNames.Document);
            foreach (var field in new[] { FieldNames.Keyword, FieldNames.Document.Type, FieldNames.Document.FileType,
                         FieldNames.Document.CheckoutUserDescription, (FieldName) "EXTERNALLINK" })
            {
                document.AddField(new FieldDefinition(field, FieldType.String) { Right = FieldRight.Full, IsDatabaseField = true });
            }
            _definitions.TryGetObjectType(ObjectTypeNames.Document, out _documentType);
            // Records that can give their summary (the widget's icon): field values shown as they are, and the
            // framework's own summary values factory.
            var formatter = Fake<IValueFormatterService>.Create();
            formatter.Fake.Answers["Format"] = args => ((ICoreField) args[0]).GetValue<string>();
            var summaries = Activator.CreateInstance(typeof(CoreDataObjectFactory).Assembly.GetType("DorvaLin.Core.Framework.Data.Summaries.SummaryValuesFactory"), _definitions);
            _factory = (CoreDataObjectFactory) Activator.CreateInstance(typeof(CoreDataObjectFactory), null, new NoHandlers(), _definitions, formatter.Instance,
                new NoListeners(), null, null, new NoSuggestions(), null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, summaries);

            // The session's folders in a temporary root, and the document storage the registries join over them.
            Directory.CreateDirectory(_folder);
            var storageProvider = new TempStorageProvider(_folder);
            var storageSession = Fake<StorageSession>.Create();
            storageSession.Fake.Answers["get_DataFolder"] = _ => storageProvider.DataFolder.GetSubFolder("session");
            storageSession.Fake.Answers["get_CacheFolder"] = _ => storageProvider.CacheFolder.GetSubFolder("session");
            _viewStorage = new CachingDocumentViewStorageStrategy(storageProvider, storageSession.Instance);
            _checkoutStorage = new InternalFolderDocumentCheckoutStorageStrategy(storageProvider, storageSession.Instance);
            var storageItems = new StorageItemRepository(storageProvider, storageSession.Instance, _viewStorage, _checkoutStorage);
            var offline = Fake<ISetting<bool>>.Create();
            offline.Fake.Answers["get_Value"] = _ => false;
            var settings = Fake<ISettings>.Create();
            settings.Fake.Answers["get_OfflineEnabled"] = _ => offline.Instance;
            var cacheManager = new SessionAwareCacheManager();
            var documentFiles = new DocumentFileRepository(
                new ReadOnlyDocumentFileCache(cacheManager, storageItems, new PendingDocumentFileRepository(settings.Instance, null, storageItems, null)),
                new CheckedOutDocumentFileCache(cacheManager, storageItems));

            // The server's checkout hands over the file's content.
            var backend = Fake<LorleRix.Backend.IBackend>.Create();
            backend.Fake.Answers["CheckoutDocument"] = args =>
            {
                var file = (ICrossPlatformFile) args[1];
                _checkedOut.Add(file);
                return file.WriteStringAsync("%PDF checked out");
            };
            backend.Fake.Answers["DiscardDocumentEdit"] = args =>
            {
                _discarded.Add((GUID) args[0]);
                return Task.CompletedTask;
            };

            var systemServices = Fake<ISystemServices>.Create();
            systemServices.Fake.Answers["OpenUrl"] = args =>
            {
                _openedUrls.Add((string) args[0]);
                return null;
            };
            systemServices.Fake.Answers["LaunchFileAsync"] = args =>
            {
                _launchedFiles.Add((ICrossPlatformFile) args[0]);
                return Task.FromResult(true);
            };
            systemServices.Fake.Answers["LaunchFileForEditingAsync"] = args =>
            {
                _editedFiles.Add((ICrossPlatformFile) args[0]);
                return Task.FromResult(true);
            };
            var owner = Fake<ISessionOwner>.Create();
            owner.Fake.Answers["get_DisplayName"] = _ => CurrentUser;
            storageSession.Fake.Answers["get_Owner"] = _ => owner.Instance;
            var documentEditing = Fake<IFeature>.Create();
            documentEditing.Fake.Answers["get_IsAvailable"] = _ => _documentEditing;
            var featureSet = Fake<IFeatureSet>.Create();
            featureSet.Fake.Answers["get_DocumentEditing"] = _ => documentEditing.Instance;
            var deviceInfo = Fake<IDeviceInfoProvider>.Create();
            deviceInfo.Fake.Answers["get_NetworkConnectionAvailable"] = _ => true;
            deviceInfo.Fake.Answers["get_ConnectionToTheServerAvailable"] = _ => true;
            var taskExecutor = Fake<ITaskExecutor>.Create();
            taskExecutor.Fake.Answers["Forget"] = args =>
            {
                _actionsStarted = ((Func<Task>) args[0])();
                return null;
            };

            // What the widget factory's IOC.Construct fills the widget's constructor with; the edit strategy is the one
            // PlatformServiceRegistry registers.
            IOC.RegisterSingleton<ISystemServices>(systemServices.Instance);
            var windowManager = Fake<IWindowManager>.Create();
            windowManager.Fake.Answers["ShowDialogAsync"] = args =>
            {
                _dialogs.Add(args[0]);
                return Task.FromResult(default(DorvaLin.Core.Framework.Layout.Dialog.DialogResult));
            };
            IOC.RegisterSingleton<IWindowManager>(windowManager.Instance);
            IOC.RegisterSingleton<IDocumentFileService>(new DocumentFileService(documentFiles, backend.Instance, null, null, null));
            IOC.RegisterSingleton<IDataObjectRepository>(Fake<IDataObjectRepository>.Create().Instance);
            IOC.RegisterSingleton<StorageSession>(storageSession.Instance);
            IOC.RegisterSingleton<ICoreDataObjectFactory>(_factory);
            IOC.RegisterSingleton<IDeviceInfoProvider>(deviceInfo.Instance);
            IOC.RegisterSingleton<ISettings>(settings.Instance);
            IOC.RegisterSingleton<IFeatureSet>(featureSet.Instance);
            IOC.RegisterSingleton<ICrossFilePicker>(Fake<ICrossFilePicker>.Create().Instance);
            IOC.RegisterSingletonLazy<IDocumentFileEditStrategy, UnchangedFilePickingDocumentFileEditStrategy>();
            IOC.RegisterSingleton<ITaskExecutor>(taskExecutor.Instance);
            var images = Fake<IImageProviders>.Create();
            images.Fake.Answers["GetIconImage"] = _ => null;
            IOC.RegisterSingleton<IImageProviders>(images.Instance);
            IOC.RegisterSingleton<IMainThreadDispatcher>(new ImmediateDispatcher());
        }

        public void Dispose()
        {
            try
            {
                Directory.Delete(_folder, true);
            }
            catch (IOException)
            {
            }
        }

        private static class Fake<T> where T : class
        {
            public static (T Instance, DslViewModelAddressDuplicateCheckTests.Fake<T> Fake) Create() =>
                DslViewModelAddressDuplicateCheckTests.Fake<T>.Create();
        }

        /// <summary>
        /// A document record as the server sends it; the files named are put where the document storage keeps a
        /// downloaded copy (readOnlyCopy) and a checked-out copy (checkedOutCopy).
        /// </summary>
        private async Task<ICoreDataObject> DocumentAsync(string type, string checkoutUser = null, bool writable = true,
            bool readOnlyCopy = false, bool checkedOutCopy = false)
        {
            var stored = new DataObject(ObjectTypeNames.Document) { Writable = writable };
            stored.SetField(FieldNames.Gguid, "0x" + Guid.NewGuid().ToString("N").ToUpperInvariant());
            stored.SetField(FieldNames.Keyword, "Offer 2027");
            stored.SetField(FieldNames.Document.Type, type);
            stored.SetField(FieldNames.Document.FileType, "pdf");
            stored.SetField("EXTERNALLINK", type == "URL" ? "https://crm.example.invalid/offer" : null);
            stored.SetField(FieldNames.Document.CheckoutUserDescription, checkoutUser);
            if (readOnlyCopy)
            {
                await _viewStorage.GetFile(stored).WriteStringAsync("%PDF");
            }
            if (checkedOutCopy)
            {
                await _checkoutStorage.GetFile(stored).WriteStringAsync("%PDF edited");
            }
            return _factory.Create(stored, _documentType);
        }

        /// <summary>
        /// The widget as the form builds it (WidgetViewModelFactory) for the record, in a form opened with the given
        /// parameters; returns once the action states that ApplyContext starts have been set.
        /// </summary>
        private async Task<DocumentActionGroupViewModel> ShowAsync(ICoreDataObject record, IFormParameters parameters = null)
        {
            var form = new FormViewModel(null, null, null, new ImmediateDispatcher(), null, new ProgressTracker());
            ((IFormViewModel) form).Initialize(null, new FormNavigationSource(null, null, parameters));
            var item = new DataObjectContextItem(null, _factory);
            item.InitializeFromDataObject(record);
            var context = Fake<IContext>.Create();
            context.Fake.Answers["TryGetPrimary"] = args =>
            {
                args[0] = item;
                return true;
            };

            var widget = Assert.IsType<DocumentActionGroupViewModel>(
                new WidgetViewModelFactory(null, null, null).CreateWidgetViewModel(new DocumentActionGroupDefinition(), form, context.Instance));
            await widget.ApplyContext(context.Instance);
            await _actionsStarted;
            return widget;
        }

        private static string[] Shown(DocumentActionGroupViewModel widget) =>
            widget.Actions.Where(action => action.Visibility).Select(action => action.Title).ToArray();

        [Fact]
        public async Task ActionsFollowTheDocumentsLinkArchiveAndLock()
        {
            // Both document definitions resolve to this widget, as the factory (ShowAsync) builds it.
            Assert.Equal(typeof(DocumentActionGroupViewModel), new WidgetViewModelTypeResolver().Resolve(new DocumentActionsDefinition()));

            // An external link is only opened, never downloaded or edited; a record without an archive offers nothing.
            Assert.Equal(new[] { Strings.DocumentActionOpen }, Shown(await ShowAsync(await DocumentAsync("URL"))));
            Assert.Empty(Shown(await ShowAsync(await DocumentAsync("MEMO"))));

            // An unlocked archive that is downloaded opens at once, and can be downloaded for editing when editing is
            // available and the record writable.
            var unlocked = await ShowAsync(await DocumentAsync("ARCHIVE", readOnlyCopy: true));
            Assert.Equal(new[] { Strings.DocumentActionOpen, Strings.DocumentActionDownloadAndEdit }, Shown(unlocked));
            Assert.False(unlocked.IsSublabelVisible);
            Assert.Equal(new[] { Strings.DocumentActionOpen }, Shown(await ShowAsync(await DocumentAsync("ARCHIVE", writable: false, readOnlyCopy: true))));
            _documentEditing = false;
            Assert.Equal(new[] { Strings.DocumentActionOpen }, Shown(await ShowAsync(await DocumentAsync("ARCHIVE", readOnlyCopy: true))));
            _documentEditing = true;

            // Locked by the current user (the name compared ignoring case) with the checked-out copy here: edit, save or
            // discard; the archive not downloaded is offered for download.
            var mineRecord = await DocumentAsync("ARCHIVE", checkoutUser: "JOHN DOE", checkedOutCopy: true);
            var mine = await ShowAsync(mineRecord);
            Assert.Equal(new[] { Strings.DocumentActionDownloadAndOpen, Strings.DocumentActionEdit, Strings.DocumentActionSaveChanges,
                Strings.DocumentActionDiscardChanges }, Shown(mine));
            Assert.Equal(Strings.DocumentIsEditedByCurrentUser, mine.SublabelText);

            // Discarding releases the lock on the server and deletes the local checked-out copy.
            await mine.Actions.Single(action => action.Title == Strings.DocumentActionDiscardChanges).TapCommand.ExecuteAsync(null);
            Assert.Equal(mineRecord.GGUID, Assert.Single(_discarded));
            Assert.False(await _checkoutStorage.GetFile(mineRecord.WrappedDataObject).ExistsAsync());

            // Locked by another user: nothing to edit, and the sublabel names who holds the lock.
            var theirs = await ShowAsync(await DocumentAsync("ARCHIVE", checkoutUser: "Jane Roe", readOnlyCopy: true));
            Assert.Equal(new[] { Strings.DocumentActionOpen }, Shown(theirs));
            Assert.True(theirs.IsSublabelVisible);
            Assert.Equal(string.Format(Strings.DocumentIsEditedByOtherUser, "Jane Roe"), theirs.SublabelText);
            Assert.Contains("Jane Roe", theirs.SublabelText);
        }

        [Fact]
        public async Task EditingAsksBeforeOverwritingOnlyWhenTheCheckedOutCopyHasChanges()
        {
            var record = await DocumentAsync("ARCHIVE", checkoutUser: "JOHN DOE", checkedOutCopy: true);
            var edit = (await ShowAsync(record)).Actions.Single(action => action.Title == Strings.DocumentActionEdit);

            // Without a hash saved at checkout the copy counts as unchanged and opens at once.
            await edit.TapCommand.ExecuteAsync(null);
            Assert.Single(_editedFiles);
            Assert.Empty(_dialogs);

            // The copy differs from the hash saved at checkout: the user is asked first, and nothing opens until Yes.
            await _checkoutStorage.GetFile(record.WrappedDataObject).Folder.GetFile("hash.md5").WriteStringAsync("hash at checkout");
            await edit.TapCommand.ExecuteAsync(null);
            Assert.Single(_editedFiles);
            Assert.Single(_dialogs);
        }

        [Fact]
        public void OnlyVisibleActionsSetTheCellWidthOfTheActionsLayout()
        {
            ICrossView<object> Button(double width, bool visible)
            {
                var button = Fake<ICrossView<object>>.Create();
                button.Fake.Answers["get_IsVisible"] = _ => visible;
                button.Fake.Answers["Measure"] = _ => new CrossSize(width, 48);
                return button.Instance;
            }
            var layouter = new DocumentActionsLayouter { Spacing = 10 };
            layouter.SetContents(null, new[] { Button(90, true), Button(90, true), Button(90, true), Button(250, false) });

            // Three 90 wide cells with spacing 10 fill one 300 wide line; the hidden wider action takes no part.
            var size = layouter.Measure(new CrossSizeSpec(CrossDimensionSpec.CreateExact(300), CrossDimensionSpec.CreateUnspecified()), CrossSize.Empty);
            Assert.Equal(new CrossSize(300, 48), size);

            // So in the flow layout that the document actions widget uses.
            var flow = new DorvaLin.Core.DSL.ViewModel.Widget.Layout.Layouter.FixedHeightEqualWidthFlowLayouter(48) { Spacing = 10 };
            flow.SetContents(null, new[] { Button(90, true), Button(90, true), Button(90, true), Button(250, false) });
            Assert.Equal(new CrossSize(300, 48), flow.Measure(new CrossSizeSpec(CrossDimensionSpec.CreateExact(300), CrossDimensionSpec.CreateUnspecified()), CrossSize.Empty));
        }

        [Fact]
        public async Task ActionButtonsAreMeasuredAtTheWidthTheyAreLaidOutAt()
        {
            // The buttons' minimum width (128) is more than the 100 the widget has: each is measured and placed at 100.
            var layouter = (await ShowAsync(await DocumentAsync("URL"))).Actions.Layouter;
            var widths = new List<double>();
            var (button, fake) = Fake<ICrossView<object>>.Create();
            fake.Answers["get_IsVisible"] = _ => true;
            fake.Answers["Measure"] = args =>
            {
                var spec = ((CrossSizeSpec) args[0]).WidthSpec;
                if (spec.Mode == CrossDimensionSpecMode.Exact) widths.Add(spec.Dimension);
                return new CrossSize(80, 48);
            };
            fake.Answers["Layout"] = args => { widths.Add(((CrossRect) args[0]).Width); return null; };

            layouter.SetContents(Fake<DorvaLin.Core.Framework.Widget.Container.ILayoutableContainerView>.Create().Instance, new[] { button });
            layouter.Measure(new CrossSizeSpec(CrossDimensionSpec.CreateExact(100), CrossDimensionSpec.CreateUnspecified()), CrossSize.Empty);
            layouter.Layout(new CrossRect(0, 0, 100, 48));

            Assert.Equal(new[] { 100.0, 100.0 }, widths);
        }

        /// <summary>
        /// The radial menu's view/edit items open the document's form with a DocumentActionGroupParameter; the widget in
        /// that form then taps the matching action itself.
        /// </summary>
        private async Task<DocumentActionGroupViewModel> OpenFromMenuAsync(DocumentMenuItemCommandHandler handler, ICoreDataObject record)
        {
            _navigations.Clear();
            handler.SetState(new CoreDataObjectCommandExecutionContext(record), null);
            Assert.Same(CommandResult.Success, await handler.ExecuteAsync());
            var navigation = Assert.Single(_navigations);
            Assert.Equal("smartdesign.base.OpenRecordWithList", ((DorvaLin.Core.DSL.Model.Widget.Property.IntentProperty) navigation[1]).Id);
            return await ShowAsync(record, ((INavigationOptions) navigation[2]).FormParameters);
        }

        [Fact]
        public async Task MenuItemsOpenTheFormThatTapsTheChosenAction()
        {
            var navigationService = Fake<INavigationService>.Create();
            navigationService.Fake.Answers["Navigate"] = args =>
            {
                _navigations.Add(args);
                return null;
            };
            var owner = Fake<DorvaLin.Core.Base.Session.ISessionOwner>.Create();
            owner.Fake.Answers["IsModuleLicensed"] = _ => false;
            var session = Fake<StorageSession>.Create();
            session.Fake.Answers["get_Owner"] = _ => owner.Instance;
            var repository = IOC.Resolve<IDataObjectRepository>();

            // View: the downloaded archive is launched, nothing is checked out.
            var viewed = await DocumentAsync("ARCHIVE", readOnlyCopy: true);
            var widget = await OpenFromMenuAsync(new ViewDocumentMenuItemCommandHandler(navigationService.Instance, repository), viewed);
            var launched = Assert.Single(_launchedFiles);
            Assert.Equal(_viewStorage.GetFile(viewed.WrappedDataObject).Path, launched.Path);
            Assert.Empty(_checkedOut);

            // Edit: the same kind of document is checked out from the server into the checkout folder, not launched.
            var edited = await DocumentAsync("ARCHIVE", readOnlyCopy: true);
            await OpenFromMenuAsync(new EditDocumentMenuItemCommandHandler(navigationService.Instance, session.Instance, repository,
                IOC.Resolve<IFeatureSet>()), edited);
            Assert.Equal(_checkoutStorage.GetFile(edited.WrappedDataObject).Path, Assert.Single(_checkedOut).Path);
            Assert.Single(_launchedFiles);
        }
    }
}
