/*
 * Models folders as path strings: a root built from a provider path, and subfolders built by
 * combining the parent path with a sanitized name. Every subfolder carries its root's Location.
 * For non-external locations, subfolders also build a path relative to the root. The disk is
 * touched only in the async methods, and each awaits AwaitExtensions.SwitchOffMainThreadAsync
 * before using Directory.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using VelreRa.Extensions;

namespace VelreRa.Storage
{
  internal abstract class StorageFolder : ICrossPlatformFolder
  {
    /// <summary>
    /// Used by SanitizeFolderName for subfolder names only; root paths are kept as given.
    /// </summary>
    private const char INVALID_CHAR_REPLACEMENT = '_';

    public string Name { get; protected set; }
    public string Path { get; protected set; }
    public string RelativePath { get; protected set; }
    /// <summary>
    /// Set once in the constructor and passed to every subfolder built from this folder.
    /// </summary>
    public StorageFolderLocation Location { get; }

    public abstract Task<bool> ExistsAsync();

    internal static StorageFolder Get(StorageFolderLocation location, string path)
    {
      return new StorageRootFolder(path, location);
    }

    protected StorageFolder(StorageFolderLocation location)
    {
      Location = location;
    }

    /// <summary>
    /// Each name nests under the one before. On root "/data", ("a", "b") gives "/data/a/b" with
    /// RelativePath "a/b", and an empty array returns this folder.
    /// </summary>
    public ICrossPlatformFolder GetSubFolder(params string[] subFolderNames)
    {
      StorageFolder folder = this;

      foreach (var subFolderName in subFolderNames)
      {
        folder = new StorageSubFolder(folder, subFolderName, Location);
      }

      return folder;
    }

    public ICrossPlatformFile GetFile(string filename, ContentType contentType = default(ContentType))
    {
      return new StorageFile(this, filename, contentType);
    }

    protected static string SanitizeFolderName(string folderName)
    {
      // Hands the platform's invalid file-name characters and '_' to ReplaceChars.
      return folderName.ReplaceChars(System.IO.Path.GetInvalidFileNameChars(), INVALID_CHAR_REPLACEMENT);
    }

    public async Task EnsureExistsAsync()
    {
      await AwaitExtensions.SwitchOffMainThreadAsync(default(CancellationToken));
      if (!Directory.Exists(Path))
      {
        // CreateDirectory also creates any missing parent folders.
        Directory.CreateDirectory(Path);
      }
    }

    public async Task MoveToAsync(ICrossPlatformFolder newFolder)
    {
      await AwaitExtensions.SwitchOffMainThreadAsync(default(CancellationToken));
      // A missing source folder is silently skipped. This object's Path is not updated after the
      // move.
      if (Directory.Exists(Path))
      {
        Directory.Move(Path, newFolder.Path);
      }
    }

    public async Task DeleteAsync()
    {
      await AwaitExtensions.SwitchOffMainThreadAsync(default(CancellationToken));
      if (Directory.Exists(Path))
      {
        Directory.Delete(Path, true);
      }
    }

    public virtual async Task DeleteContentsAsync()
    {
      await AwaitExtensions.SwitchOffMainThreadAsync(default(CancellationToken));
      if (Directory.Exists(Path))
      {
        // The folder is deleted and then recreated so that it stays in place but empty. A folder
        // that did not exist is not created.
        Directory.Delete(Path, true);
        Directory.CreateDirectory(Path);
      }
    }

    public async Task<IEnumerable<ICrossPlatformFile>> GetFilesAsync()
    {
      await AwaitExtensions.SwitchOffMainThreadAsync(default(CancellationToken));
      if (!Directory.Exists(Path))
      {
        return Enumerable.Empty<ICrossPlatformFile>();
      }

      // The query is lazy, so the directory is read only when the caller enumerates the result.
      // Each name is wrapped through GetFile with the default content type.
      var files = Directory
        .EnumerateFiles(Path)
        .Select(System.IO.Path.GetFileName)
        .Select(filename => GetFile(filename));
      return files;
    }

    public async Task<IEnumerable<ICrossPlatformFolder>> GetFoldersAsync()
    {
      await AwaitExtensions.SwitchOffMainThreadAsync(default(CancellationToken));
      if (!Directory.Exists(Path))
      {
        return Enumerable.Empty<ICrossPlatformFolder>();
      }

      // Going through GetSubFolder sanitizes each name and keeps this folder's Location.
      var subfolders = Directory
        .EnumerateDirectories(Path)
        .Select(System.IO.Path.GetFileName)
        .Select(subfolderName => GetSubFolder(subfolderName));
      return subfolders;
    }

    private class StorageRootFolder : StorageFolder
    {
      internal StorageRootFolder(string folderPath, StorageFolderLocation location) : base(location)
      {
        // The provider trims trailing separators first, so "/data/app/" becomes "/data/app" and
        // Name becomes "app".
        Name = System.IO.Path.GetFileName(folderPath);
        Path = folderPath;
        RelativePath = GetRelativePath();
      }
      private string GetRelativePath()
      {
        // Non-external roots are the base for relative paths, so their own relative path is empty.
        // External roots report their full path.
        if (Location != StorageFolderLocation.External)
        {
          return String.Empty;
        }

        return Path;
      }

      public override async Task<bool> ExistsAsync()
      {
        // A non-external root is reported as existing without checking the disk.
        if (Location != StorageFolderLocation.External)
        {
          return true;
        }

        await AwaitExtensions.SwitchOffMainThreadAsync(default(CancellationToken));
        return Directory.Exists(Path);
      }
    }

    private class StorageSubFolder : StorageFolder
    {
      private readonly StorageFolder _parentFolder;

      internal StorageSubFolder(StorageFolder parentFolder, string folderName, StorageFolderLocation location) : base(location)
      {
        _parentFolder = parentFolder;

        Name = SanitizeFolderName(folderName);
        // For example, parent "/data" and name "logs" give "/data/logs".
        Path = System.IO.Path.Combine(_parentFolder.Path, Name);
        RelativePath = GetRelativePath();
      }

      private string GetRelativePath()
      {
        if (Location != StorageFolderLocation.External)
        {
          // For example, a root with RelativePath "" and name "logs" gives "logs", and a further
          // "x" gives "logs/x".
          return System.IO.Path.Combine(_parentFolder.RelativePath, Name);
        }

        // External folders have no app root, so the relative path is the absolute path.
        return Path;
      }

      public override async Task<bool> ExistsAsync()
      {
        await AwaitExtensions.SwitchOffMainThreadAsync(default(CancellationToken));
        return Directory.Exists(Path);
      }
    }
  }
}
