/*
 * Immutable record of one NDEF entry: the constructor stores the type, URI, payload bytes and MIME
 * type as given, with no null checks.
 */
using System;

namespace DorvaLin.Core.Framework.Common.Devices.Nfc
{
    /// <summary>
    /// One record of an NFC tag's NDEF message.
    /// </summary>
    public class NfcRecord
    {
        public NfcRecord(NfcRecordType type, Uri uri, byte[] payload, string mimeType)
        {
            Type = type;
            Uri = uri;
            Payload = payload;
            MimeType = mimeType;
        }

        public NfcRecordType Type { get; }

        public Uri Uri { get; }

        public byte[] Payload { get; }

        public string MimeType { get; }
    }
}
