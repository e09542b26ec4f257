// Stand-in for the Android host API: NFC (android.nfc NfcAdapter, Tag, NdefMessage, NdefRecord and the Ndef tag
// technology). The host has no NFC hardware, so GetDefaultAdapter gives null as on a device without NFC; a Tag is the
// parcelable that a tag-discovered intent carries, holding its id and the NDEF message read from it.
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.Nfc
{
    [Register("android/nfc/NfcAdapter", DoNotGenerateAcw = true)]
    public sealed class NfcAdapter : Java.Lang.Object
    {
        public const string ActionNdefDiscovered = "android.nfc.action.NDEF_DISCOVERED";
        public const string ActionTagDiscovered = "android.nfc.action.TAG_DISCOVERED";
        public const string ExtraTag = "android.nfc.extra.TAG";

        NfcAdapter()
        {
        }

        // No NFC controller on this host.
        public static NfcAdapter GetDefaultAdapter(Context context) => null;

        public bool IsEnabled => false;

        public void EnableForegroundDispatch(Activity activity, PendingIntent intent, IntentFilter[] filters, string[][] techLists)
        {
        }

        public void DisableForegroundDispatch(Activity activity)
        {
        }
    }

    [Register("android/nfc/Tag", DoNotGenerateAcw = true)]
    public sealed class Tag : Java.Lang.Object, IParcelable
    {
        readonly byte[] _id;

        public Tag(byte[] id, NdefMessage ndefMessage)
        {
            _id = id ?? new byte[0];
            NdefMessage = ndefMessage;
        }

        internal NdefMessage NdefMessage { get; }

        public byte[] GetId() => _id;

        public int DescribeContents() => 0;

        public void WriteToParcel(Parcel dest, [GeneratedEnum] ParcelableWriteFlags flags)
        {
        }
    }

    [Register("android/nfc/NdefMessage", DoNotGenerateAcw = true)]
    public sealed class NdefMessage : Java.Lang.Object
    {
        readonly NdefRecord[] _records;

        public NdefMessage(params NdefRecord[] records)
        {
            _records = records ?? new NdefRecord[0];
        }

        public NdefRecord[] GetRecords() => _records;
    }

    [Register("android/nfc/NdefRecord", DoNotGenerateAcw = true)]
    public sealed class NdefRecord : Java.Lang.Object
    {
        public const short TnfEmpty = 0;
        public const short TnfWellKnown = 1;
        public const short TnfMimeMedia = 2;
        public const short TnfAbsoluteUri = 3;
        public const short TnfExternalType = 4;
        public const short TnfUnknown = 5;
        public const short TnfUnchanged = 6;

        readonly byte[] _type;
        readonly byte[] _payload;

        public NdefRecord(short tnf, byte[] type, byte[] id, byte[] payload)
        {
            Tnf = tnf;
            _type = type ?? new byte[0];
            _payload = payload ?? new byte[0];
        }

        public short Tnf { get; }

        public byte[] GetPayload() => _payload;

        // The MIME type of a MIME record (lower case, as Android gives it); null for the other kinds.
        public string ToMimeType() => Tnf == TnfMimeMedia ? System.Text.Encoding.ASCII.GetString(_type).Trim().ToLowerInvariant() : null;

        // The URI of an absolute-URI record, or of a well-known URI record ("U": a prefix code byte and the rest).
        public Android.Net.Uri ToUri()
        {
            if (Tnf == TnfAbsoluteUri)
            {
                return Android.Net.Uri.Parse(System.Text.Encoding.UTF8.GetString(_type));
            }
            if (Tnf == TnfWellKnown && _type.Length == 1 && _type[0] == (byte)'U' && _payload.Length > 0)
            {
                var prefix = _payload[0] < UriPrefixes.Length ? UriPrefixes[_payload[0]] : "";
                return Android.Net.Uri.Parse(prefix + System.Text.Encoding.UTF8.GetString(_payload, 1, _payload.Length - 1));
            }
            return null;
        }

        static readonly string[] UriPrefixes =
        {
            "", "http://www.", "https://www.", "http://", "https://", "tel:", "mailto:", "ftp://anonymous:anonymous@",
            "ftp://ftp.", "ftps://", "sftp://", "smb://", "nfs://", "ftp://", "dav://", "news:", "telnet://", "imap:",
            "rtsp://", "urn:", "pop:", "sip:", "sips:", "tftp:", "btspp://", "btl2cap://", "btgoep://", "tcpobex://",
            "irdaobex://", "file://", "urn:epc:id:", "urn:epc:tag:", "urn:epc:pat:", "urn:epc:raw:", "urn:epc:", "urn:nfc:",
        };
    }
}

namespace Android.Nfc.Tech
{
    [Register("android/nfc/tech/Ndef", DoNotGenerateAcw = true)]
    public sealed class Ndef : Java.Lang.Object
    {
        Ndef(NdefMessage message)
        {
            CachedNdefMessage = message;
        }

        // The NDEF technology of a tag that carries an NDEF message, else null.
        public static Ndef Get(Tag tag) => tag?.NdefMessage == null ? null : new Ndef(tag.NdefMessage);

        public NdefMessage CachedNdefMessage { get; }
    }
}
