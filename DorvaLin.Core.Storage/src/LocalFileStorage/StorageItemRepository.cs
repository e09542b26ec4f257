/*
 * Maps each named storage location the application uses to a folder or file under one of five
 * roots: the provider's data, shared and temp folders, and the session's data and cache folders.
 * Each public property is recomputed on every read by one of the private helpers, which appends a
 * fixed name from the constants to its root. Nothing is cached, so session paths follow whatever
 * _session returns at that moment. Temporary files get unique names, and the list of temporary
 * folders is produced lazily for callers to enumerate. The two document strategies are passed
 * through unchanged.
 */
using System;
using System.Collections.Generic;
using VelreRa.Storage;
using DorvaLin.Core.Base.Session;
using DorvaLin.Core.Storage.LocalFileStorage.Document.Strategy;

namespace DorvaLin.Core.Storage.LocalFileStorage
{
    /// <summary>
    /// Implementation of Storage Item Repository using local file storage
    /// </summary>
    public class StorageItemRepository : IStorageItemRepository
    {
        /// <summary>
        /// Root for the global data, shared and temp folders; it is read on each property access
        /// and never cached here.
        /// </summary>
        private readonly IStorageProvider _storageProvider;
        /// <summary>
        /// Supplies the per-session data and cache roots.
        /// </summary>
        private readonly ISession _session;

        /// <summary>
        /// Each name below is a single path segment joined under a root. PATH_GLOBALDATA_WEBCONTENT
        /// and PATH_SESSIONDATA_WEBCONTENT hold the same text, but they point to different folders
        /// because their roots differ.
        /// </summary>
        private const string PATH_GLOBALDATA_WEBCONTENT = "WebContent";
        private const string PATH_GLOBALDATA_CUSTOMLOGIN = "CustomLogin";

        private const string PATH_SESSIONDATA_OFFLINE = "Offline";
        private const string PATH_SESSIONDATA_METADATA = "Metadata";
        /// <summary>
        /// Used as a subfolder under both the Metadata and the Offline session folders, giving
        /// Metadata/Database/database.db and Offline/Database/opensync.db.
        /// </summary>
        private const string PATH_SESSIONDATA_DATABASE = "Database";
        private const string PATH_SESSIONDATA_WEBCONTENT = "WebContent";
        private const string PATH_SESSIONDATA_WATCH = "Watch";

        private const string FILE_METADATADB = "database.db";
        private const string FILE_OPENSYNCDB = "opensync.db";

        private const string PATH_SHARED_DESKTOPSHORTCUT = "DesktopShortcut";
        private const string PATH_SHARED_CALLERIDENTIFICATION = "CallerIdentification";

        private const string PATH_CACHE_IMAGE = "ImageCache";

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

        public IDocumentViewStorageStrategy DocumentView { get; }
        public IDocumentCheckoutStorageStrategy DocumentCheckout { get; }

        /// <summary>
        /// Global data is shared by all sessions. Session folders come from the current session, so
        /// the paths change when the session changes.
        /// </summary>
        public ICrossPlatformFolder GlobalWebContentFolder => GetGlobalDataFolder(PATH_GLOBALDATA_WEBCONTENT);
        public ICrossPlatformFolder OfflineFilesFolder => GetSessionDataFolder(PATH_SESSIONDATA_OFFLINE);
        public ICrossPlatformFolder WebContentFolder => GetSessionDataFolder(PATH_SESSIONDATA_WEBCONTENT);
        /// <summary>
        /// Builds the session path Metadata/Database/database.db in three chained steps on every
        /// read.
        /// </summary>
        public ICrossPlatformFile MetadataDatabaseFile => GetSessionDataFolder(PATH_SESSIONDATA_METADATA).GetSubFolder(PATH_SESSIONDATA_DATABASE).GetFile(FILE_METADATADB);
        /// <summary>
        /// The same "Offline" folder also holds the record files and resources, so removing offline
        /// files deletes only their subfolders, not this database.
        /// </summary>
        public ICrossPlatformFile OpenSyncDatabaseFile => GetSessionDataFolder(PATH_SESSIONDATA_OFFLINE).GetSubFolder(PATH_SESSIONDATA_DATABASE).GetFile(FILE_OPENSYNCDB);
        public ICrossPlatformFolder WatchFolder => GetSessionDataFolder(PATH_SESSIONDATA_WATCH);
        public ICrossPlatformFolder CustomLoginFolder => GetGlobalDataFolder(PATH_GLOBALDATA_CUSTOMLOGIN);

        public ICrossPlatformFolder DesktopShortcutsFolder => GetSharedDataFolder(PATH_SHARED_DESKTOPSHORTCUT);
        public ICrossPlatformFolder CallerIdentificationFolder => GetSharedDataFolder(PATH_SHARED_CALLERIDENTIFICATION);

        /// <summary>
        /// Unlike the other caches, the image cache is per session.
        /// </summary>
        public ICrossPlatformFolder ImageCacheFolder => GetSessionCacheFolder(PATH_CACHE_IMAGE);

        /// <summary>
        /// Private, so callers reach this folder only through GetTemporaryFile and
        /// TemporaryFolders.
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
        /// Each read returns a new lazy sequence. The folders are resolved only when it is
        /// enumerated, and again on every enumeration.
        /// </summary>
        public IEnumerable<ICrossPlatformFolder> TemporaryFolders => GetTemporaryFolders();

        /// <summary>
        /// A random GUID prefix without dashes keeps names that the caller reuses from colliding.
        /// For example, "a.pdf" becomes "{32 hex}_a.pdf".
        /// </summary>
        public ICrossPlatformFile GetTemporaryFile(string filename, ContentType contentType = default(ContentType))
        {
            // A null filename interpolates as empty, which leaves just "{32 hex}_" as the name.
            string tmpName = $"{Guid.NewGuid():n}_{filename}";
            // The file is placed in TemporaryFilesFolder, which is the first entry
            // GetTemporaryFolders yields.
            return TemporaryFilesFolder.GetFile(tmpName, contentType);
        }

        /// <summary>
        /// Every folder listed here is deleted by global maintenance. StartupImportFolder is left
        /// out, so it survives that cleanup.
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


        /// <summary>
        /// No argument is checked here. A null provider or session fails with a
        /// NullReferenceException only when a property needing that root is read.
        /// </summary>
        public StorageItemRepository(IStorageProvider storageProvider,
            ISession session,
            IDocumentViewStorageStrategy documentViewStorageStrategy,
            IDocumentCheckoutStorageStrategy documentCheckoutStorageStrategy)
        {
            _storageProvider = storageProvider;
            _session = session;
            DocumentView = documentViewStorageStrategy;
            DocumentCheckout = documentCheckoutStorageStrategy;
        }

        /// <summary>
        /// Global data, shared and temp helpers differ only in which provider folder they start
        /// from.
        /// </summary>
        private ICrossPlatformFolder GetGlobalDataFolder(string path)
        {
            return _storageProvider.DataFolder.GetSubFolder(path);
        }

        /// <summary>
        /// Reads _session.DataFolder at call time, so a changed session yields a different path
        /// with no update here.
        /// </summary>
        private ICrossPlatformFolder GetSessionDataFolder(string path)
        {
            return _session.DataFolder.GetSubFolder(path);
        }

        private ICrossPlatformFolder GetSharedDataFolder(string path)
        {
            return _storageProvider.SharedFolder.GetSubFolder(path);
        }

        /// <summary>
        /// Backs every temp property, including StartupImportFolder, which GetTemporaryFolders
        /// leaves out.
        /// </summary>
        private ICrossPlatformFolder GetTempFolder(string path)
        {
            return _storageProvider.TempFolder.GetSubFolder(path);
        }

        /// <summary>
        /// Works like GetSessionDataFolder but starts from the session cache root; only
        /// ImageCacheFolder uses it.
        /// </summary>
        private ICrossPlatformFolder GetSessionCacheFolder(string path)
        {
            return _session.CacheFolder.GetSubFolder(path);
        }
    }
}
