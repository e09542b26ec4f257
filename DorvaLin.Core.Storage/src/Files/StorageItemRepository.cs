/*
 * Maps fixed folder and file names onto four storage roots: the session's data and cache folders,
 * and the storage provider's shared and temp folders. Each public folder or file property calls
 * one of the private Get…Folder helpers, which append one subfolder to its root. Nothing is
 * cached, so every property access resolves the path again against the current roots. The two
 * document storage strategies are stored from the constructor and exposed unchanged, and temporary
 * files get unique names inside a general temp subfolder.
 */
using System.Collections.Generic;
using VelreRa.Storage;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Storage.Files.Document.Strategy;

namespace DorvaLin.Core.Storage.Files
{
    public class StorageItemRepository : IStorageItemRepository
    {
        /// <summary>
        /// Supplies the shared and temp roots, which do not depend on the session.
        /// </summary>
        private readonly IStorageProvider _storageProvider;
        /// <summary>
        /// Supplies the data and cache roots, so folders built from it are per session.
        /// </summary>
        private readonly ISession _session;

        #region Paths

        // Session data paths
        private const string PATH_SESSIONDATA_OFFLINE = "Offline";
        private const string PATH_SESSIONDATA_RESOURCES = "Resources";
        private const string PATH_SESSIONDATA_METADATA = "Metadata";
        private const string PATH_SESSIONDATA_DATABASE = "Database";
        private const string PATH_SESSIONDATA_WEBCONTENT = "WebContent";
        private const string PATH_SESSIONDATA_WATCH = "Watch";

        // Database files
        private const string FILE_METADATADB = "database.db";
        private const string FILE_OPENSYNCDB = "opensync.db";

        // Shared paths
        private const string PATH_SHARED_DESKTOPSHORTCUT = "DesktopShortcut";
        private const string PATH_SHARED_CALLERIDENTIFICATION = "CallerIdentification";

        // Session cache paths
        private const string PATH_CACHE_IMAGE = "ImageCache";

        // Temporary paths
        private const string PATH_TEMP_GENERAL = "TemporaryFiles";
        private const string PATH_TEMP_FILEPICKER = "FilePicker";
        private const string PATH_TEMP_STARTUPIMPORT = "StartupImported";
        private const string PATH_TEMP_FILEPREVIEW = "FilePreview";
        private const string PATH_TEMP_FILEUPLOAD = "FileUpload";
        private const string PATH_TEMP_BUSINESSCARD = "BusinessCard";
        private const string PATH_TEMP_FIELDCONTENT = "FieldContent";
        private const string PATH_TEMP_RENDEREDDOCUMENTS = "RenderedDocuments";
        private const string PATH_TEMP_SIGNEDDOCUMENTS = "SignedDocuments";
        private const string PATH_TEMP_IMPORT = "Import";

        #endregion

        #region document checkout

        /// <summary>
        /// Both strategies are set only in the constructor and are exposed exactly as injected.
        /// </summary>
        public IDocumentViewStorageStrategy DocumentView { get; }
        public IDocumentCheckoutStorageStrategy DocumentCheckout { get; }

        #endregion

        #region Session data

        /// <summary>
        /// Expression-bodied, so each read calls GetSessionDataFolder again rather than returning a
        /// stored folder.
        /// </summary>
        public ICrossPlatformFolder OfflineFilesFolder => GetSessionDataFolder(PATH_SESSIONDATA_OFFLINE);
        public ICrossPlatformFolder ResourcesFolder => GetSessionDataFolder(PATH_SESSIONDATA_RESOURCES);
        public ICrossPlatformFolder WebContentFolder => GetSessionDataFolder(PATH_SESSIONDATA_WEBCONTENT);

        /// <summary>
        /// Resolves to Metadata/Database/database.db under the session data folder, walking one
        /// subfolder level at a time.
        /// </summary>
        public ICrossPlatformFile MetadataDatabaseFile =>
            GetSessionDataFolder(PATH_SESSIONDATA_METADATA).GetSubFolder(PATH_SESSIONDATA_DATABASE).GetFile(FILE_METADATADB);

        /// <summary>
        /// Resolves to Offline/Database/opensync.db, so this database sits inside the same Offline
        /// tree that OfflineFilesFolder returns.
        /// </summary>
        public ICrossPlatformFile OpenSyncDatabaseFile =>
            GetSessionDataFolder(PATH_SESSIONDATA_OFFLINE).GetSubFolder(PATH_SESSIONDATA_DATABASE).GetFile(FILE_OPENSYNCDB);

        public ICrossPlatformFolder WatchFolder => GetSessionDataFolder(PATH_SESSIONDATA_WATCH);

        #endregion

        #region Shared data

        public ICrossPlatformFolder DesktopShortcutsFolder => GetSharedDataFolder(PATH_SHARED_DESKTOPSHORTCUT);
        public ICrossPlatformFolder CallerIdentificationFolder => GetSharedDataFolder(PATH_SHARED_CALLERIDENTIFICATION);

        #endregion

        #region Session cache

        public ICrossPlatformFolder ImageCacheFolder => GetSessionCacheFolder(PATH_CACHE_IMAGE);

        #endregion

        #region Temporary

        /// <summary>
        /// Private because callers reach it through GetTemporaryFile and TemporaryFolders instead.
        /// </summary>
        private ICrossPlatformFolder TemporaryFilesFolder => GetTempFolder(PATH_TEMP_GENERAL);

        public ICrossPlatformFolder FilePickerFolder => GetTempFolder(PATH_TEMP_FILEPICKER);
        public ICrossPlatformFolder StartupImportFolder => GetTempFolder(PATH_TEMP_STARTUPIMPORT);
        public ICrossPlatformFolder FilePreviewFolder => GetTempFolder(PATH_TEMP_FILEPREVIEW);
        public ICrossPlatformFolder FileUploadFolder => GetTempFolder(PATH_TEMP_FILEUPLOAD);
        public ICrossPlatformFolder BusinessCardFolder => GetTempFolder(PATH_TEMP_BUSINESSCARD);
        public ICrossPlatformFolder FieldContentFolder => GetTempFolder(PATH_TEMP_FIELDCONTENT);
        public ICrossPlatformFolder RenderedDocumentsFolder => GetTempFolder(PATH_TEMP_RENDEREDDOCUMENTS);
        public ICrossPlatformFolder SignedDocumentsFolder => GetTempFolder(PATH_TEMP_SIGNEDDOCUMENTS);
        public ICrossPlatformFolder ImportFolder => GetTempFolder(PATH_TEMP_IMPORT);

        /// <summary>
        /// Returns a lazy iterator, so the folders are resolved only when the sequence is
        /// enumerated, and again on every enumeration.
        /// </summary>
        public IEnumerable<ICrossPlatformFolder> TemporaryFolders => GetTemporaryFolders();

        /// <summary>
        /// Builds the file in the general temporary folder under a unique name; contentType is
        /// passed straight through to GetFile, defaulting to default(ContentType).
        /// </summary>
        public ICrossPlatformFile GetTemporaryFile(string filename, ContentType contentType = default)
        {
            // The "n" format gives 32 hex digits without hyphens, so "scan.pdf" becomes something
            // like "3f2a…9c_scan.pdf" and keeps its original extension at the end.
            var tempFileName = $"{System.Guid.NewGuid():n}_{filename}";

            return TemporaryFilesFolder.GetFile(tempFileName, contentType);
        }

        /// <summary>
        /// Iterator method: no folder is resolved until the caller enumerates, and the yields come
        /// in this fixed order.
        /// </summary>
        private IEnumerable<ICrossPlatformFolder> GetTemporaryFolders()
        {
            yield return TemporaryFilesFolder;
            yield return FilePickerFolder;
            yield return ImportFolder;
            yield return FilePreviewFolder;
            yield return FileUploadFolder;
            yield return BusinessCardFolder;
            yield return FieldContentFolder;
            yield return RenderedDocumentsFolder;
            yield return SignedDocumentsFolder;
        }

        #endregion

        /// <summary>
        /// Stores the dependencies as given, without null checks; a null session or provider only
        /// fails later, when a folder property is read.
        /// </summary>
        public StorageItemRepository(IStorageProvider storageProvider, ISession session,
            IDocumentViewStorageStrategy documentViewStorageStrategy,
            IDocumentCheckoutStorageStrategy documentCheckoutStorageStrategy)
        {
            _storageProvider = storageProvider;
            _session = session;

            DocumentView = documentViewStorageStrategy;
            DocumentCheckout = documentCheckoutStorageStrategy;
        }

        /// <summary>
        /// Resolves against whatever DataFolder the session reports at the moment of the call.
        /// </summary>
        private ICrossPlatformFolder GetSessionDataFolder(string path)
        {
            return _session.DataFolder.GetSubFolder(path);
        }

        private ICrossPlatformFolder GetSharedDataFolder(string path)
        {
            return _storageProvider.SharedFolder.GetSubFolder(path);
        }

        private ICrossPlatformFolder GetTempFolder(string path)
        {
            // Temp folders hang off the provider's TempFolder, not the session.
            return _storageProvider.TempFolder.GetSubFolder(path);
        }

        private ICrossPlatformFolder GetSessionCacheFolder(string path)
        {
            // Cache folders are per session, unlike the temp folders, which come from the
            // provider.
            return _session.CacheFolder.GetSubFolder(path);
        }
    }
}
