using System.Collections.Generic;

namespace DorvaLin.Core.Framework.Common.Devices.Nfc
{
    /// <summary>
    /// An NFC tag that was read: its serial number and the records of its NDEF message.
    /// </summary>
    public class NfcTag
    {
        public NfcTag(string serialNumber, IReadOnlyList<NfcRecord> records)
        {
            SerialNumber = serialNumber;
            Records = records ?? new NfcRecord[0];
        }

        public string SerialNumber { get; }

        public IReadOnlyList<NfcRecord> Records { get; }
    }
}
