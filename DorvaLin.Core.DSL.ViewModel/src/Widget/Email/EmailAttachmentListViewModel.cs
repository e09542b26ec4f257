/*
 * Shows the email attachments of the context's primary data object as a list of item view models
 * and keeps the widget hidden while the list is empty. ApplyContext fetches the attachment
 * information from the backend, then on the main thread unloads the previous items and builds and
 * initializes new ones. Item clicks come back through a shared handler that decides which single
 * item opens automatically once its download finishes. Hiding the widget drops auto-open requests,
 * and unloading it cancels the items' downloads.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using VelreRa.Extensions;
using DorvaLin.Core.Base.Setting;
using DorvaLin.Core.DSL.Model.Resources;
using DorvaLin.Core.DSL.Model.Widget.Definition.Email;
using DorvaLin.Core.DSL.ViewModel.Context;
using DorvaLin.Core.DSL.ViewModel.Context.Item;
using DorvaLin.Core.DSL.ViewModel.Resource.ImageProviders;
using DorvaLin.Core.DSL.ViewModel.Service;
using DorvaLin.Core.Framework.Common.Executable;
using DorvaLin.Core.Framework.Common.Threading;
using DorvaLin.Core.Framework.Condition;
using DorvaLin.Core.Framework.Context;
using DorvaLin.Core.Framework.Layout;
using DorvaLin.Core.Framework.Widget;
using DorvaLin.Core.Storage.Files;
using DorvaLin.Core.Storage.Files.Offline;
using LorleRix.Backend;
using LorleRix.DomainEntity;

namespace DorvaLin.Core.DSL.ViewModel.Widget.Email
{
    public class EmailAttachmentListViewModel : WidgetViewModel<IEmailAttachmentListDefinition>
    {
        private readonly IBackend _backend;
        private readonly IMainThreadDispatcher _mainThreadDispatcher;
        private readonly ISettings _settings;
        private readonly IWindowManager _windowManager;
        private readonly ISystemServices _systemServices;
        private readonly IStorageItemRepository _storageItemRepository;
        private readonly IOfflineFileRepository _offlineFileRepository;
        private readonly IImageProviders _imageProviders;

        private ObservableCollection<EmailAttachmentListItemViewModel> _items;

        /// <summary>
        /// Registered in Initialize with HasItems as its condition and re-evaluated whenever Items
        /// is replaced, so visibility follows whether there are any attachments.
        /// </summary>
        IConditionToken _visibilityConditionToken;

        public string Caption => Definition.Caption;

        public ObservableCollection<EmailAttachmentListItemViewModel> Items
        {
            get => _items;
            private set
            {
                if (Items == value)
                    return;

                _items = value;

                OnPropertyChanged(nameof(Items));
            }
        }

        public EmailAttachmentListViewModel(
            IBackend backend,
            IMainThreadDispatcher mainThreadDispatcher,
            ISystemServices systemServices,
            ISettings settings,
            IWindowManager windowManager,
            IStorageItemRepository storageItemRepository,
            IOfflineFileRepository offlineFileRepository,
            IImageProviders imageProviders)
        {
            _backend = backend;
            _mainThreadDispatcher = mainThreadDispatcher;
            _settings = settings;
            _windowManager = windowManager;
            _systemServices = systemServices;
            _storageItemRepository = storageItemRepository;
            _offlineFileRepository = offlineFileRepository;
            _imageProviders = imageProviders;
        }

        public override void Initialize()
        {
            base.Initialize();

            _visibilityConditionToken = VisibilityAggregator.AddConditionFunc(() => HasItems);
        }

        public override async Task ApplyContext(IContext context)
        {
            await base.ApplyContext(context);

            // Without a primary data object the current Items are left unchanged.
            if (!context.TryGetPrimary(out DataObjectContextItem dataObjectContextItem))
            {
                return;
            }

            var guid = dataObjectContextItem.Gguid;
            var emailAttachments = await _backend.GetEmailAttachmentInformation(guid);

            // Items and visibility change only inside this main thread dispatch, after the backend
            // call has returned.
            _mainThreadDispatcher.Invoke(() =>
            {
                if (Items != null)
                {
                    foreach (var oldItemViewModel in Items)
                    {
                        // Auto-open is cleared before unloading so that an old download that still
                        // completes does not open its file.
                        oldItemViewModel.OpenAutomatically = false;
                        oldItemViewModel.OnUnload();
                    }
                }

                Items = WrapIntoViewModel(emailAttachments, guid);
                _visibilityConditionToken?.Reevaluate();
            });
        }

        private ObservableCollection<EmailAttachmentListItemViewModel> WrapIntoViewModel(DataObjectFileInfoList emailAttachments, GUID guid)
        {
            return new ObservableCollection<EmailAttachmentListItemViewModel>(
                emailAttachments.Select(attachmentInfo => CreateAttachmentItemViewModel(attachmentInfo, guid)));
        }

        private SimpleCommand<EmailAttachmentListItemViewModel> ItemClickedCommand => new SimpleCommand<EmailAttachmentListItemViewModel>(OnItemClick);

        private EmailAttachmentListItemViewModel CreateAttachmentItemViewModel(DataObjectFileInfo attachmentInfo, GUID guid)
        {
            // Each item gets the shared services, the data object's GUID and the click handler;
            // Initialize runs after the initializer because it needs FileName.
            var viewModel = new EmailAttachmentListItemViewModel(_backend, _systemServices, _settings, _windowManager, _storageItemRepository, _offlineFileRepository)
            {
                FileName = attachmentInfo.FileName,
                Id = attachmentInfo.Id,
                Guid = guid,
                Icon = _imageProviders.GetIconImage(CrossCraftyFileIcons.Get(GetDocumentType(attachmentInfo.FileName))),
                OnItemClickedCommand = ItemClickedCommand
            };
            viewModel.Initialize();
            return viewModel;
        }

        private void OnItemClick(EmailAttachmentListItemViewModel item)
        {
            // A finished item opens at once, and any pending auto-open on other items is
            // cancelled.
            if (item.DownloadingFinished)
            {
                ClearOpenAutomatic();
                item.LaunchDocumentAsync().Forget();

                return;
            }

            // Otherwise auto-open moves to this item when nothing is downloading yet, since the
            // item's own download starts right after this handler, or when this item is the one
            // downloading; clicking a new item while another downloads leaves auto-open where it
            // is.
            if (ItemsNotContainsDownloadingItem() || item.DownloadingIsInProgress)
            {
                SwitchAutomaticOpenTo(item);
            }
        }

        private bool ItemsNotContainsDownloadingItem()
        {
            return !Items.Any(itemViewModel => itemViewModel.DownloadingIsInProgress);
        }

        private void SwitchAutomaticOpenTo(EmailAttachmentListItemViewModel item)
        {
            // Clearing first keeps at most one item flagged for auto-open through this path.
            ClearOpenAutomatic();
            item.OpenAutomatically = true;
        }

        private void ClearOpenAutomatic()
        {
            foreach (var itemViewModel in Items.Where(itemViewModel => itemViewModel.OpenAutomatically))
            {
                itemViewModel.OpenAutomatically = false;
            }
        }

        /// <summary>
        /// A null Items counts as empty, because the lifted comparison with null yields false.
        /// </summary>
        private bool HasItems => Items?.Count > 0;

        /// <summary>
        /// Takes the text after the last dot as the icon type, e.g. "report.final.pdf" gives "pdf";
        /// a name without a dot is used whole.
        /// </summary>
        private static string GetDocumentType(string fileName)
        {
            return !fileName.Contains(".")
                ? fileName
                : fileName.Substring(fileName.LastIndexOf(".", StringComparison.Ordinal) + 1);
        }

        public override void OnHidden()
        {
            base.OnHidden();

            if (Items == null)
                return;

            // Hiding only drops auto-open requests; downloads keep running and finish without
            // opening the file.
            foreach (var emailAttachmentListItemViewModel in Items)
            {
                emailAttachmentListItemViewModel.OpenAutomatically = false;
            }
        }

        public override void OnUnload()
        {
            base.OnUnload();

            if (Items == null)
                return;

            // Each item cancels its own download when it is unloaded.
            foreach (var itemViewModel in Items)
            {
                itemViewModel.OnUnload();
            }
        }
    }
}
