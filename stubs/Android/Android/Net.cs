// Stand-in for the Android host API: android.net.Uri, a parsed URI string.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;

namespace Android.Net
{
    [Register("android/net/Uri", DoNotGenerateAcw = true)]
    public abstract partial class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        protected Uri()
        {
        }

        // A Uri travels in intents as a parcelable; the host keeps the object itself in the bundle.
        public int DescribeContents() => 0;

        public void WriteToParcel(Android.OS.Parcel dest, Android.OS.ParcelableWriteFlags flags)
        {
        }

        protected Uri(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public abstract string Scheme { get; }

        public abstract string Host { get; }

        public abstract int Port { get; }

        public abstract string Path { get; }

        public abstract string Query { get; }

        public IList<string> PathSegments => (Path ?? string.Empty).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(System.Uri.UnescapeDataString).ToList();

        public string LastPathSegment => PathSegments.LastOrDefault();

        public static Uri Parse(string uriString)
        {
            if (uriString == null)
            {
                throw new Java.Lang.NullPointerException("uriString");
            }
            return new StringUri(uriString);
        }

        // scheme:ssp#fragment, the scheme-specific part and fragment encoded.
        public static Uri FromParts(string scheme, string ssp, string fragment)
        {
            return Parse(scheme + ":" + System.Uri.EscapeDataString(ssp ?? "") + (fragment != null ? "#" + System.Uri.EscapeDataString(fragment) : ""));
        }

        public static Uri FromFile(Java.IO.File file)
        {
            return new StringUri(new System.Uri(file.AbsolutePath).AbsoluteUri);
        }

        // Keeps the string as given and reads its parts the way android.net.Uri does: a string with no scheme is a relative path.
        sealed class StringUri : Uri
        {
            readonly string _text;
            readonly System.Uri _parsed;

            internal StringUri(string text)
            {
                _text = text;
                System.Uri.TryCreate(text, UriKind.Absolute, out _parsed);
            }

            public override string Scheme => _parsed?.Scheme;

            public override string Host => _parsed != null && !string.IsNullOrEmpty(_parsed.Host) ? _parsed.Host : null;

            public override int Port => _parsed != null && !_parsed.IsDefaultPort ? _parsed.Port : -1;

            public override string Path => _parsed != null ? System.Uri.UnescapeDataString(_parsed.AbsolutePath) : _text.Split('?', '#')[0];

            public override string Query => _parsed != null && _parsed.Query.Length > 1 ? System.Uri.UnescapeDataString(_parsed.Query.Substring(1)) : null;

            public override string ToString() => _text;
        }
    }
}
