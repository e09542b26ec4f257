/*
 * Flag set of barcode formats; All is -1, so every bit is set and a test against any format flag
 * succeeds.
 */
using System;

namespace DorvaLin.Core.Framework.Common.Devices.Barcode
{
    [Flags]
    public enum BarcodeFormat
    {
        QrCode = 1 << 0,

        All = -1
    }
}
