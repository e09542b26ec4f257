using System;
using System.Collections.Generic;
using System.Linq;

namespace VelreRa.Storage
{
  public abstract class StorageProviderBase : IStorageProvider
  {
    /// <summary>
    /// Lazy with default settings runs GetInternalFolders at most once, even under concurrent
    /// access, and caches the array.
    /// </summary>
    private readonly Lazy<ICrossPlatformFolder[]> _internalFolderPaths;

    public abstract char DirectorySeparator { get; }
    protected abstract string DataFolderPath { get; }
    protected abstract string PublicFolderPath { get; }
    protected abstract string SharedFolderPath { get; }
    protected abstract string CacheFolderPath { get; }
    protected abstract string TempFolderPath { get; }
    /// <summary>
    /// Null means no limit is suggested. Subclasses override this to give one.
    /// </summary>
    public virtual int? SuggestedMaxPathLengthForExternalApps => default(int?);
    protected abstract IEnumerable<ICrossPlatformFolder> GetInternalFolders();

    /// <summary>
    /// No caching: each get creates a fresh folder object for the same path.
    /// </summary>
    public ICrossPlatformFolder DataFolder => GetFolder(StorageFolderLocation.AppData, DataFolderPath);
    public ICrossPlatformFolder PublicFolder => GetFolder(StorageFolderLocation.AppPublic, PublicFolderPath);
    public ICrossPlatformFolder SharedFolder => GetFolder(StorageFolderLocation.AppShared, SharedFolderPath);
    public ICrossPlatformFolder CacheFolder => GetFolder(StorageFolderLocation.Cache, CacheFolderPath);
    public ICrossPlatformFolder TempFolder => GetFolder(StorageFolderLocation.Temp, TempFolderPath);
    public IEnumerable<ICrossPlatformFolder> InternalFolders => _internalFolderPaths.Value;

    protected StorageProviderBase()
    {
      // Deferring the call keeps the subclass's GetInternalFolders from running inside this base
      // constructor, before the subclass constructor has run.
      _internalFolderPaths = new Lazy<ICrossPlatformFolder[]>(() =>
      {
        return GetInternalFolders().ToArray();
      });
    }

    public ICrossPlatformFile GetExternalFile(string absolutePath, ContentType contentType = default(ContentType))
    {
      if (absolutePath.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
      {
        // UriString.
        absolutePath = absolutePath.Substring("file://".Length);
      }

      // For example, "/tmp/a.txt" splits into folder "/tmp" and file "a.txt". The folder becomes
      // an External root.
      var folderPath = System.IO.Path.GetDirectoryName(absolutePath);
      var fileName = System.IO.Path.GetFileName(absolutePath);
      return GetFolder(StorageFolderLocation.External, folderPath).GetFile(fileName, contentType);
    }

    public ICrossPlatformFolder GetExternalFolder(string absolutePath)
    {
      if (absolutePath.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
      {
        // UriString.
        absolutePath = absolutePath.Substring("file://".Length);
      }

      return GetFolder(StorageFolderLocation.External, absolutePath);
    }

    protected ICrossPlatformFolder GetFolder(StorageFolderLocation location, string path)
    {
      // TrimEnd removes every trailing separator, so "/data//" becomes "/data" and the root's Name
      // is the last segment rather than empty.
      return StorageFolder.Get(location, path.TrimEnd(DirectorySeparator));
    }
  }
}
