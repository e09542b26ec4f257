/*
 * Serves app files to other apps through content URIs. CreateUri registers a file in a
 * process-wide static map under a fresh path made of a random GUID plus a display name. Later
 * Query, GetType and OpenFile calls look up the URI path there and resolve the file against the
 * cache or files directory according to its folder location. Entries are only ever added, so a URI
 * keeps resolving for the life of the process. Insert, Update and Delete throw
 * UnsupportedOperationException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Database;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using VelreRa.Storage;
using Java.Net;
using ContentValues = Android.Content.ContentValues;
using Uri = Android.Net.Uri;

namespace DorvaLin.Android.Core.Platform
{
    public interface IStorageContentProvider
    {
        string Authority { get; }

        Uri CreateUri(ICrossPlatformFile file, string displayFilename = null);

        string GuessMimeType(ICrossPlatformFile file);
    }

    public abstract class StorageContentProvider : global::Android.Content.ContentProvider, IStorageContentProvider
    {
        /// <summary>
        /// Static, so it is shared by every provider instance. It is keyed by the URI path, which
        /// is the GUID segment followed by the display name.
        /// </summary>
        private static readonly Dictionary<string, ICrossPlatformFile> ExportedFiles = new Dictionary<string, ICrossPlatformFile>();
        /// <summary>
        /// Default projection when a query passes none.
        /// </summary>
        private static readonly string[] Columns = new[] { IOpenableColumns.DisplayName, IOpenableColumns.Size };

        public abstract string Authority { get; }

        private string ContentBaseUri => "content://" + Authority + "/";

        public override bool OnCreate()
        {
            return true;
        }

        public Uri CreateUri(ICrossPlatformFile file, string displayFilename = null)
        {
            string pathSegment = string.IsNullOrEmpty(displayFilename) ? file.Name : displayFilename;
            
            // The random GUID segment keeps two exports with the same display name apart, while
            // the last segment carries the name that Query reports as the display name.
            var contentUri = Uri.Parse($"{ContentBaseUri}{Guid.NewGuid()}/{pathSegment}");
            ExportedFiles[contentUri.Path] = file;

            return contentUri;
        }

        public string GuessMimeType(ICrossPlatformFile file)
        {
            // Builds a file URI only to pass it to GetType, which guesses from the name alone.
            var uri = Uri.FromFile(new Java.IO.File(file.Path));
            return GetType(uri);
        }

        public override ICursor Query(Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            var file = GetFileForUri(uri);
            if (file == null)
            {
                return null;
            }

            // One row is returned. Requested columns other than display name and size get null.
            projection ??= Columns;

            var cursor = new MatrixCursor(projection, 1);
            var b = cursor.NewRow();

            foreach (string col in projection)
            {
                if (IOpenableColumns.DisplayName.Equals(col))
                {
                    // The display name comes from the URI's last segment, so it is the name given
                    // to CreateUri rather than the file's own name.
                    b.Add(uri.PathSegments.Last());
                }
                else if (IOpenableColumns.Size.Equals(col))
                {
                    b.Add(file.Length());
                }
                else
                {
                    b.Add(null);
                }
            }

            return cursor;
        }

        public override string GetType(Uri uri)
        {
            // The whole URI is URL-encoded before the name-based guess. When that finds nothing,
            // the extension of the URI path without its dot is looked up in the storage library's
            // table, so report.pdf looks up pdf.
            var type = URLConnection.GuessContentTypeFromName(URLEncoder.Encode(uri.ToString(), "UTF-8"));
            if (!string.IsNullOrEmpty(type))
            {
                return type;
            }

            if (!VelreRa.Storage.MimeTypes.TryGetMimeTypeForExtension(Path.GetExtension(uri.Path)?.TrimStart('.') ?? string.Empty, out type))
            {
                return null;
            }

            return type;
        }

        public override ParcelFileDescriptor OpenFile(Uri uri, string mode)
        {
            var file = GetFileForUri(uri);
            if (file == null)
            {
                return null;
            }

            var m = ParcelFileModeFromFileMode(mode);
            // An existing file is emptied for truncating modes. A missing file is created, along
            // with its parent folders, only when the mode includes Create; otherwise a
            // FileNotFoundException is raised into Java.
            if (file.Exists())
            {
                if (m.HasFlag(ParcelFileMode.Truncate))
                {
                    file.Delete();
                    file.CreateNewFile();
                }
            }
            else if (m.HasFlag(ParcelFileMode.Create))
            {
                file.ParentFile?.Mkdirs();
                file.CreateNewFile();
            }
            else
            {
                AndroidEnvironment.RaiseThrowable(new Java.IO.FileNotFoundException($"Could not find {file.Path}"));
            }
            
            return ParcelFileDescriptor.Open(file, m);
        }

        private Java.IO.File GetFileForUri(Uri uri)
        {
            if (string.IsNullOrEmpty(uri.Path)
                || !ExportedFiles.TryGetValue(uri.Path, out var file))
            {
                return null;
            }

            // Temporary and cache folders map to the cache directory, and local and persistent
            // folders map to the files directory. Any other location, or no folder, gives null.
            var baseFolder = file.Folder?.Location switch
            {
                StorageFolderLocation.Temporary or StorageFolderLocation.Cache => Context.CacheDir.AbsolutePath,
                StorageFolderLocation.Local or StorageFolderLocation.Persistent => Context.FilesDir.AbsolutePath,
                _ => null
            };

            if (string.IsNullOrEmpty(baseFolder))
            {
                return null;
            }

            // RelativePath is resolved against that base directory.
            return new Java.IO.File(baseFolder, file.RelativePath);
        }

        public override Uri Insert(Uri uri, ContentValues values)
        {
            throw new Java.Lang.UnsupportedOperationException();
        }

        public override int Update(Uri uri, ContentValues values, string selection, string[] selectionArgs)
        {
            throw new Java.Lang.UnsupportedOperationException();
        }

        public override int Delete(Uri uri, string selection, string[] selectionArgs)
        {
            throw new Java.Lang.UnsupportedOperationException();
        }

        private ParcelFileMode ParcelFileModeFromFileMode(string mode)
        {
            // Converts the Android mode string case-insensitively. "w" and "wt" truncate, "wa"
            // appends, "rw" keeps contents, "rwt" truncates, and anything else, including "r" or
            // null, opens read-only.
            return (mode?.ToLowerInvariant()) switch
            {
                "w" or "wt" => (ParcelFileMode.WriteOnly | ParcelFileMode.Create | ParcelFileMode.Truncate),
                "wa" => (ParcelFileMode.WriteOnly | ParcelFileMode.Create | ParcelFileMode.Append),
                "rw" => (ParcelFileMode.ReadWrite | ParcelFileMode.Create),
                "rwt" => (ParcelFileMode.ReadWrite | ParcelFileMode.Create | ParcelFileMode.Truncate),
                _ => ParcelFileMode.ReadOnly
            };
        }
    }
}
