// Stand-in for the Android host API: content providers of the app (ContentProvider, its attribute, MatrixCursor,
// OpenableColumns, ContentValues, ParcelFileDescriptor) and the content resolver's streams. The app's providers take
// content:// URIs of their authorities; file:// URIs are the machine's files. java.net URLConnection and URLEncoder,
// java.io file operations and FileNotFoundException, AndroidEnvironment.RaiseThrowable come with them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Database;
using Android.OS;
using Android.Runtime;

namespace Android.Content
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ContentProviderAttribute : Attribute
    {
        public ContentProviderAttribute(string[] authorities)
        {
            Authorities = authorities;
        }

        public string[] Authorities { get; }

        public bool Exported { get; set; }

        public bool GrantUriPermissions { get; set; }
    }

    [Register("android/content/ContentValues", DoNotGenerateAcw = true)]
    public sealed class ContentValues : Java.Lang.Object
    {
        public Dictionary<string, object> Values { get; } = new Dictionary<string, object>();

        public void Put(string key, string value) => Values[key] = value;
    }

    // A provider of the app: made and attached (OnCreate) by the host on the first use of one of its authorities.
    [Register("android/content/ContentProvider", DoNotGenerateAcw = true)]
    public abstract class ContentProvider : Java.Lang.Object
    {
        static readonly Dictionary<string, ContentProvider> _byAuthority = new Dictionary<string, ContentProvider>();

        public Context Context { get; private set; }

        public abstract bool OnCreate();

        public abstract ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder);

        public abstract string GetType(Android.Net.Uri uri);

        public abstract Android.Net.Uri Insert(Android.Net.Uri uri, ContentValues values);

        public abstract int Update(Android.Net.Uri uri, ContentValues values, string selection, string[] selectionArgs);

        public abstract int Delete(Android.Net.Uri uri, string selection, string[] selectionArgs);

        public virtual ParcelFileDescriptor OpenFile(Android.Net.Uri uri, string mode) => throw new Java.IO.FileNotFoundException("No files supported by provider at " + uri);

        // The provider of the app that declares the authority ([ContentProvider]), attached to the application.
        internal static ContentProvider ForAuthority(string authority)
        {
            lock (_byAuthority)
            {
                if (_byAuthority.TryGetValue(authority, out var known))
                {
                    return known;
                }
                var type = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a =>
                {
                    try
                    {
                        return a.GetTypes();
                    }
                    catch (System.Reflection.ReflectionTypeLoadException e)
                    {
                        return e.Types.Where(t => t != null).ToArray();
                    }
                }).FirstOrDefault(t => !t.IsAbstract && typeof(ContentProvider).IsAssignableFrom(t)
                    && ((ContentProviderAttribute)Attribute.GetCustomAttribute(t, typeof(ContentProviderAttribute)))?.Authorities.Contains(authority) == true);
                if (type == null)
                {
                    return null;
                }
                // Made on the first request for one of its authorities, while Android creates an
                // app's providers when the process starts, before Application.onCreate; a class
                // that declares two authorities gets one instance per authority here, not one
                // shared instance.
                var provider = (ContentProvider)Activator.CreateInstance(type, true);
                provider.Context = Android.App.Application.Context;
                provider.OnCreate();
                _byAuthority[authority] = provider;
                return provider;
            }
        }
    }

    public partial class ContentResolver
    {
        public Stream OpenInputStream(Android.Net.Uri uri) => Open(uri, "r", FileMode.Open, FileAccess.Read);

        public Stream OpenOutputStream(Android.Net.Uri uri) => Open(uri, "w", FileMode.Create, FileAccess.Write);

        Stream Open(Android.Net.Uri uri, string mode, FileMode fileMode, FileAccess access)
        {
            switch (uri.Scheme)
            {
                case "file":
                    return new FileStream(uri.Path, fileMode, access);
                case "content":
                    var provider = ContentProvider.ForAuthority(uri.Host)
                        ?? throw new Java.IO.FileNotFoundException("No content provider: " + uri);
                    var descriptor = provider.OpenFile(uri, mode) ?? throw new Java.IO.FileNotFoundException(uri.ToString());
                    return new FileStream(descriptor.Path, descriptor.FileMode, access);
                // android.resource URIs, which Android's resolver opens, end up here and throw.
                default:
                    throw new Java.IO.FileNotFoundException("No content provider: " + uri);
            }
        }
    }
}

namespace Android.Database
{
    // A cursor over rows kept in memory.
    [Register("android/database/MatrixCursor", DoNotGenerateAcw = true)]
    public class MatrixCursor : Java.Lang.Object, ICursor
    {
        readonly string[] _columns;
        readonly List<object[]> _rows = new List<object[]>();
        int _position = -1;

        public MatrixCursor(string[] columnNames, int initialCapacity)
        {
            _columns = columnNames;
        }

        public RowBuilder NewRow()
        {
            var row = new object[_columns.Length];
            _rows.Add(row);
            return new RowBuilder(row);
        }

        public int Count => _rows.Count;

        public bool MoveToFirst() => Move(0);

        public bool MoveToNext() => Move(_position + 1);

        bool Move(int position)
        {
            _position = Math.Min(position, _rows.Count);
            return _position < _rows.Count;
        }

        public int GetColumnIndex(string columnName) => Array.IndexOf(_columns, columnName);

        public string GetString(int columnIndex) => _rows[_position][columnIndex]?.ToString();

        public int GetInt(int columnIndex) => Convert.ToInt32(_rows[_position][columnIndex] ?? 0);

        public long GetLong(int columnIndex) => Convert.ToInt64(_rows[_position][columnIndex] ?? 0L);

        public byte[] GetBlob(int columnIndex) => _rows[_position][columnIndex] as byte[];

        public void Close()
        {
        }

        public class RowBuilder : Java.Lang.Object
        {
            readonly object[] _row;
            int _next;

            internal RowBuilder(object[] row)
            {
                _row = row;
            }

            public RowBuilder Add(string columnValue) => AddValue(columnValue);

            public RowBuilder Add(long columnValue) => AddValue(columnValue);

            internal RowBuilder AddValue(object value)
            {
                if (_next >= _row.Length)
                {
                    throw new Java.Lang.IllegalArgumentException("Too many columns specified");
                }
                _row[_next++] = value;
                return this;
            }
        }
    }
}

namespace Android.Provider
{
    [Register("android/provider/OpenableColumns", "", "Android.Provider.IOpenableColumnsInvoker")]
    public interface IOpenableColumns : IJavaObject
    {
        public const string DisplayName = "_display_name";
        public const string Size = "_size";
    }
}

namespace Android.OS
{
    [Flags]
    public enum ParcelFileMode
    {
        ReadOnly = 268435456,
        WriteOnly = 536870912,
        ReadWrite = 805306368,
        Create = 134217728,
        Truncate = 67108864,
        Append = 33554432,
    }

    [Register("android/os/ParcelFileDescriptor", DoNotGenerateAcw = true)]
    public class ParcelFileDescriptor : Java.Lang.Object
    {
        ParcelFileDescriptor(string path, ParcelFileMode mode)
        {
            Path = path;
            Mode = mode;
        }

        public string Path { get; }

        public ParcelFileMode Mode { get; }

        // The host opens the file only when a reader asks for it, so there is no descriptor to release.
        public void Close()
        {
        }

        internal FileMode FileMode => Mode.HasFlag(ParcelFileMode.Truncate) ? FileMode.Create
            : Mode.HasFlag(ParcelFileMode.Append) ? FileMode.Append
            : Mode.HasFlag(ParcelFileMode.Create) ? FileMode.OpenOrCreate : FileMode.Open;

        public static ParcelFileDescriptor Open(Java.IO.File file, ParcelFileMode mode)
        {
            if (!mode.HasFlag(ParcelFileMode.Create) && !file.Exists())
            {
                throw new Java.IO.FileNotFoundException(file.Path);
            }
            return new ParcelFileDescriptor(file.AbsolutePath, mode);
        }
    }
}

namespace Java.IO
{
    [Register("java/io/FileNotFoundException", DoNotGenerateAcw = true)]
    public class FileNotFoundException : IOException
    {
        public FileNotFoundException(string message)
            : base(message)
        {
        }
    }

    public partial class File
    {
        public long Length() => System.IO.File.Exists(Path) ? new FileInfo(Path).Length : 0;

        public static char SeparatorChar => System.IO.Path.DirectorySeparatorChar;

        public static string Separator => SeparatorChar.ToString();

        // The absolute path with "." and ".." resolved and symbolic links followed.
        public string CanonicalPath => new FileInfo(AbsolutePath).ResolveLinkTarget(true)?.FullName ?? AbsolutePath;

        public File ParentFile => System.IO.Path.GetDirectoryName(AbsolutePath) is string parent ? new File(parent) : null;

        public bool CreateNewFile()
        {
            if (Exists())
            {
                return false;
            }
            System.IO.File.Create(Path).Dispose();
            return true;
        }
    }
}

namespace Java.Net
{
    [Register("java/net/URLConnection", DoNotGenerateAcw = true)]
    public abstract partial class URLConnection : Java.Lang.Object
    {
        // The MIME type by the name's extension, from the machine's list of common types; null if unknown.
        public static string GuessContentTypeFromName(string fname)
        {
            var extension = System.IO.Path.GetExtension(fname ?? string.Empty).TrimStart('.').ToLowerInvariant();
            // Only the ten extensions below are known; Java's version looks names up in a much
            // larger table.
            switch (extension)
            {
                case "txt": return "text/plain";
                case "html": case "htm": return "text/html";
                case "jpg": case "jpeg": return "image/jpeg";
                case "png": return "image/png";
                case "gif": return "image/gif";
                case "pdf": return "application/pdf";
                case "zip": return "application/zip";
                case "xml": return "application/xml";
                default: return null;
            }
        }
    }

    [Register("java/net/URLEncoder", DoNotGenerateAcw = true)]
    public static class URLEncoder
    {
        /// <summary>
        /// The encoding name is ignored and UTF-8 is always used; Java encodes in the named charset
        /// and throws for an unsupported one.
        /// </summary>
        public static string Encode(string s, string enc) => System.Net.WebUtility.UrlEncode(s);
    }
}

namespace Android.Runtime
{
    public static partial class AndroidEnvironment
    {
        // A Java exception raised from managed code: thrown as the managed exception it is.
        public static void RaiseThrowable(Java.Lang.Throwable throwable)
        {
            throw throwable;
        }
    }
}
