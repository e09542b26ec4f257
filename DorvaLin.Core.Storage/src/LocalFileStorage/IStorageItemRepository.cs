using System.Collections.Generic;
using VelreRa.Storage;
using DorvaLin.Core.Storage.LocalFileStorage.Document.Strategy;

namespace DorvaLin.Core.Storage.LocalFileStorage
{
    /// <summary>
    /// Central list of where each kind of local data lives; both database files used by
    /// SQLiteDatabaseRepository come from here.
    /// </summary>
    public interface IStorageItemRepository
    {
        IDocumentViewStorageStrategy DocumentView { get; }

        IDocumentCheckoutStorageStrategy DocumentCheckout { get; }

        /// <summary>
        /// Contains global content web requests that are not per-user like fonts downloaded or web views.
        /// </summary>
        ICrossPlatformFolder GlobalWebContentFolder { get; }

        ICrossPlatformFolder OfflineFilesFolder { get; }

        ICrossPlatformFolder WebContentFolder { get; }

        ICrossPlatformFolder WatchFolder { get; }

        /// <summary>
        /// The server's custom login images (hero images and logo), kept outside any session since
        /// they are shown before login.
        /// </summary>
        ICrossPlatformFolder CustomLoginFolder { get; }

        /// <summary>
        /// Only the file is described here; its folder is created on open by
        /// SQLiteDatabaseRepository.
        /// </summary>
        ICrossPlatformFile MetadataDatabaseFile { get; }

        ICrossPlatformFile OpenSyncDatabaseFile { get; }

        ICrossPlatformFolder DesktopShortcutsFolder { get; }

        ICrossPlatformFolder CallerIdentificationFolder { get; }

        ICrossPlatformFolder ImageCacheFolder { get; }

        ICrossPlatformFolder FilePickerFolder { get; }

        ICrossPlatformFolder StartupImportFolder { get; }

        ICrossPlatformFolder FilePreviewFolder { get; }

        ICrossPlatformFolder FileUploadFolder { get; }

        ICrossPlatformFolder BusinessCardFolder { get; }

        ICrossPlatformFolder FieldContentFolder { get; }

        ICrossPlatformFolder RenderedDocumentsFolder { get; }

        ICrossPlatformFolder SignedDocumentsFolder { get; }
        
        ICrossPlatformFolder ImportFolder { get; }
        
        /// <summary>
        /// Folders whose content is only kept for a while.
        /// </summary>
        IEnumerable<ICrossPlatformFolder> TemporaryFolders { get; }

        /// <summary>
        /// The content type defaults to its default value when not given.
        /// </summary>
        ICrossPlatformFile GetTemporaryFile(string filename, ContentType contentType = default(ContentType));
    }
}
