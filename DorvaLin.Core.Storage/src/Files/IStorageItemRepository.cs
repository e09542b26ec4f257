using System.Collections.Generic;
using VelreRa.Storage;
using DorvaLin.Core.Storage.Files.Document.Strategy;

namespace DorvaLin.Core.Storage.Files
{
    /// <summary>
    /// Central registry of every local folder and file the client uses.
    /// </summary>
    public interface IStorageItemRepository
    {
        /// <summary>
        /// Storage strategy for files opened read-only for viewing.
        /// </summary>
        IDocumentViewStorageStrategy DocumentView { get; }
        /// <summary>
        /// Storage strategy for checked-out document files.
        /// </summary>
        IDocumentCheckoutStorageStrategy DocumentCheckout { get; }

        ICrossPlatformFolder OfflineFilesFolder { get; }
        ICrossPlatformFolder ResourcesFolder { get; }
        ICrossPlatformFolder WebContentFolder { get; }
        ICrossPlatformFolder WatchFolder { get; }
        /// <summary>
        /// The two database files are exposed here so they can be located and reset through this
        /// repository.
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
        /// Cleared on app start, each item has their own dedicated method that register them on the folder, when changed.
        /// Capped at a configurable amount that the oldest items are deleted first if that limit is hit
        /// </summary>
        IEnumerable<ICrossPlatformFolder> TemporaryFolders { get; }

        /// <summary>
        /// The content type defaults to none (no MIME type known).
        /// </summary>
        ICrossPlatformFile GetTemporaryFile(string filename, ContentType contentType = default(ContentType));
    }
}
