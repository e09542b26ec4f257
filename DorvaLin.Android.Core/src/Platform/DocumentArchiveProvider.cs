using System.Linq;
using Android.Content;
using Android.Database;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using VelreRa.Extensions;
using VelreRa.Storage;
using Java.IO;
using Java.Lang;
using Java.Net;
using Path = System.IO.Path;

namespace DorvaLin.Android.Core.Platform
{
	public abstract class DocumentArchiveProvider : ContentProvider, IDocumentArchiveProvider
	{
		/// <summary>
		/// Default projection, used when a caller requests no specific columns.
		/// </summary>
		private static readonly string[] Columns = new[] { IOpenableColumns.DisplayName, IOpenableColumns.Size };

		public abstract string Authority { get; }

		private string ContentBaseUri => "content://" + Authority + "/";

		public override bool OnCreate() => true;

		public Uri CreateUri(ICrossPlatformFile file)
		{
			string folderKey = GetSystemFolderKey(file);
			if (folderKey == null)
				return null;

			return Uri.Parse(ContentBaseUri + folderKey + "/" + file.RelativePath);
		}

		/// <summary>
		/// Builds a file URI only to reuse GetType's name-based guessing, so the file need not
		/// exist.
		/// </summary>
		public string GuessMimeType(ICrossPlatformFile file)
		{
			var fileUri = Uri.FromFile(new File(file.Path));
			return GetType(fileUri);
		}

		/// <summary>
		/// Segments between the first and the last become directories, and the last segment is the
		/// file name; data/docs/a.pdf resolves to FilesDir/docs/a.pdf. Canonical paths resolve ".."
		/// and links, and null is returned for an empty path, an unknown key, or a file that lands
		/// outside the base directory.
		/// </summary>
		private File GetFileForUri(Uri uri)
		{
			if (uri.PathSegments.Count == 0)
				return null;

			string baseDirectory = GetSystemFolderPath(uri.PathSegments[0]);
			if (string.IsNullOrEmpty(baseDirectory))
				return null;

			string directory = baseDirectory;

			for (int i = 1 ; i < uri.PathSegments.Count - 1 ; i++)
			{
				var pathSegment = uri.PathSegments[i];
				directory = Path.Combine(directory, pathSegment);
			}

			string fileName = uri.PathSegments.Last();
			var file = new File(directory, fileName);

			string basePath = new File(baseDirectory).CanonicalPath;
			string filePath = file.CanonicalPath;
			// Appending the separator stops a sibling directory such as files2 from passing as a
			// path inside files.
			if (!filePath.StartsWith(basePath.TrimEnd(File.SeparatorChar) + File.Separator, System.StringComparison.Ordinal))
				return null;

			return file;
		}

		/// <summary>
		/// The data and public keys share internal files storage, and cache and temp share the
		/// cache directory; every other key yields null.
		/// </summary>
		private string GetSystemFolderPath(string folderKey)
		{
			// ReSharper disable StringLiteralTypo
			switch (folderKey)
			{
				case "data":
				case "public":
					return Context.FilesDir.AbsolutePath;
				case "cache":
				case "temp":
					return Context.CacheDir.AbsolutePath;
				default:
					return null;
			}
			// ReSharper restore StringLiteralTypo
		}

		private string GetSystemFolderKey(ICrossPlatformFile file)
		{
			switch (file.Folder?.Location)
			{
				// ReSharper disable StringLiteralTypo
				case StorageFolderLocation.Roaming:
					return "data";
				case StorageFolderLocation.Local:
					return "public";
				case StorageFolderLocation.Common:
					return "shared";
				case StorageFolderLocation.Cache:
					return "cache";
				case StorageFolderLocation.Temporary:
					return "temp";
				// ReSharper restore StringLiteralTypo
				default:
					return null;
			}
		}

		public override ICursor Query(Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
		{
			var file = GetFileForUri(uri);
			if (file == null)
				return null;

			if (projection == null)
				projection = Columns;

			// Builds one row whose values follow the order of the requested columns; columns other
			// than name and size get null.
			MatrixCursor result = new MatrixCursor(projection, 1);
			MatrixCursor.RowBuilder builder = result.NewRow();

			foreach (string projectedColumn in projection)
			{
				if (IOpenableColumns.DisplayName.Equals(projectedColumn))
				{
					builder.Add(file.Name);
				}
				else if (IOpenableColumns.Size.Equals(projectedColumn))
				{
					builder.Add(file.Length());
				}
				else
				{
					builder.Add(null);
				}
			}

			return result;
		}

		public override string GetType(Uri uri)
		{
			// Guesses from the encoded URI string first, then looks the extension up in the table,
			// and returns null when neither knows the type.
			string mime = URLConnection.GuessContentTypeFromName(URLEncoder.Encode(uri.ToString(), "UTF-8"));
			if (!string.IsNullOrEmpty(mime))
				return mime;

			string extension = Path.GetExtension(uri.Path)?.TrimStart('.');
			if (MimeTypes.TryGetMimeTypeForExtension(extension ?? string.Empty, out mime))
				return mime;

			return null;
		}

		public override ParcelFileDescriptor OpenFile(Uri uri, string mode)
		{
			var file = GetFileForUri(uri);
			if (file != null && file.Exists())
			{
				ParcelFileMode accessMode = ParcelFileModeFromFileMode(mode);
				return ParcelFileDescriptor.Open(file, accessMode);
			}
			else
			{
				// Reports FileNotFoundException to the Java caller through RaiseThrowable rather
				// than a .NET throw.
				AndroidEnvironment.RaiseThrowable(new FileNotFoundException("Could not find " + (file?.Path ?? uri?.Path)));
				return null;
			}
		}

		public override Uri Insert(Uri uri, ContentValues values)
		{
			throw new UnsupportedOperationException();
		}

		public override int Update(Uri uri, ContentValues values, string selection, string[] selectionArgs)
		{
			throw new UnsupportedOperationException();
		}

		public override int Delete(Uri uri, string selection, string[] selectionArgs)
		{
			throw new UnsupportedOperationException();
		}

		/// <summary>
		/// Modes are matched case-insensitively. "w" and "wt" truncate, "wa" appends, and "rw" and
		/// "rwt" create the file if it is missing. "r", null and any unrecognized mode open
		/// read-only.
		/// </summary>
		private ParcelFileMode ParcelFileModeFromFileMode(string mode)
		{
			switch (mode?.ToLowerInvariant())
			{
				// ReSharper disable StringLiteralTypo
				case "w":
				case "wt":
					return ParcelFileMode.WriteOnly | ParcelFileMode.Create | ParcelFileMode.Truncate;
				case "wa":
					return ParcelFileMode.WriteOnly | ParcelFileMode.Create | ParcelFileMode.Append;
				case "rw":
					return ParcelFileMode.ReadWrite | ParcelFileMode.Create;
				case "rwt":
					return ParcelFileMode.ReadWrite | ParcelFileMode.Create | ParcelFileMode.Truncate;
				default:
					return ParcelFileMode.ReadOnly;
				// ReSharper restore StringLiteralTypo
			}
		}
	}
}
