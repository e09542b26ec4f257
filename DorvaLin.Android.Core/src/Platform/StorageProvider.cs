/*
 * Maps the storage base class's folder locations onto Android's app-specific directories. Data,
 * public and shared all resolve to the internal files directory, and cache and temp to the
 * internal cache directory. The internal-folder list adds the external cache and external files
 * directories, both tagged with the Cloud location.
 */
using System.Collections.Generic;
using System.IO;
using Android.App;
using VelreRa.Storage;

namespace DorvaLin.Android.Core.Platform
{
    public class StorageProvider : StorageProviderBase
    {
        protected override string DataFolderPath => Application.Context.FilesDir.AbsolutePath;

        protected override string PublicFolderPath => Application.Context.FilesDir.AbsolutePath;

        protected override string SharedFolderPath => Application.Context.FilesDir.AbsolutePath;

        protected override string CacheFolderPath => Application.Context.CacheDir.AbsolutePath;

        protected override string TempFolderPath => Application.Context.CacheDir.AbsolutePath;

        public override char DirectorySeparator => Path.DirectorySeparatorChar;

        protected override IEnumerable<ICrossPlatformFolder> GetInternalFolders()
        {
            yield return DataFolder;
            yield return CacheFolder;
            yield return SharedFolder;
            // Because this is an iterator, the external directories are looked up only when a
            // caller enumerates this far, not when the method is called.
            yield return GetFolder(StorageFolderLocation.Cloud, Application.Context.ExternalCacheDir.AbsolutePath);
            yield return GetFolder(StorageFolderLocation.Cloud, Application.Context.GetExternalFilesDir(null).AbsolutePath);
        }
    }
}
