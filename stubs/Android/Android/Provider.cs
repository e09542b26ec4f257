// Stand-in for the Android host API: content access (ContentResolver, ICursor) and android.provider.Settings; no content provider of another app runs on the host.
using System;
using Android.Runtime;

namespace Android.Database
{
    [Register("android/database/Cursor", "", "Android.Database.ICursorInvoker")]
    public interface ICursor : IJavaObject
    {
        int Count { get; }

        bool MoveToFirst();

        bool MoveToNext();

        int GetColumnIndex(string columnName);

        string GetString(int columnIndex);

        int GetInt(int columnIndex);

        long GetLong(int columnIndex);

        byte[] GetBlob(int columnIndex);

        void Close();
    }
}

namespace Android.Content
{
    [Register("android/content/ContentResolver", DoNotGenerateAcw = true)]
    public partial class ContentResolver : Java.Lang.Object
    {
        internal ContentResolver()
        {
        }

        // No provider answers on the host: a query finds no provider and gives no cursor, as Android does for an unknown authority.
        public Android.Database.ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            // The device's contacts provider answers, from the host's address book (Added/AddressBook.cs).
            if (uri?.Host == Android.Provider.ContactsContract.Authority)
            {
                return Android.Provider.AddressBook.Query(uri, projection ?? new string[0], selection, selectionArgs);
            }
            return null;
        }

        public string GetType(Android.Net.Uri url)
        {
            return null;
        }
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";

        public static class Secure
        {
            public const string AndroidId = "android_id";

            static readonly object _lock = new object();

            // The host keeps a random 64-bit id per app, made on first use, as Android does for ANDROID_ID; there are no other secure settings.
            public static string GetString(Android.Content.ContentResolver resolver, string name)
            {
                if (name != AndroidId)
                {
                    return null;
                }
                lock (_lock)
                {
                    var context = Android.App.Application.Context;
                    var file = System.IO.Path.Combine(context.FilesDir.AbsolutePath, "android_id");
                    if (!System.IO.File.Exists(file))
                    {
                        var bytes = new byte[8];
                        System.Security.Cryptography.RandomNumberGenerator.Fill(bytes);
                        System.IO.File.WriteAllText(file, Convert.ToHexString(bytes).ToLowerInvariant());
                    }
                    return System.IO.File.ReadAllText(file);
                }
            }
        }
    }
}
