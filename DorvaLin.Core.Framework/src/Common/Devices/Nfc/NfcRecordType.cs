/*
 * Kinds of NFC record; Empty comes first, so it is the default value.
 */
namespace DorvaLin.Core.Framework.Common.Devices.Nfc
{
    public enum NfcRecordType
    {
        Empty,
        WellKnown,
        Mime,
        AbsoluteUrl,
        External,
        Unknown,
        Unchanged
    }
}
