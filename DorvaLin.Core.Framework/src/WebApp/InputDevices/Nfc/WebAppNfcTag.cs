/*
 * Presents a read NFC tag to the web page: its serial number and its records, each wrapped in a
 * WebAppNfcRecord. The wrappers are built on the first read of Records and cached, so repeated
 * reads return the same array and the same record objects, and later changes to the tag's record
 * list are not reflected.
 */
using System.Linq;
using DorvaLin.Core.Framework.Common.Devices.Nfc;
using DorvaLin.Core.Framework.WebApp.Interop;

// ReSharper disable once CheckNamespace
namespace DorvaLin.Core.Framework.WebApp.InputDevices.Nfc
{
    public class WebAppNfcTag : IWebAppAutoInteropObject
    {
        private readonly NfcTag _tag;
        private WebAppNfcRecord[] _records;

        #region Construction

        public WebAppNfcTag(NfcTag tag)
        {
            _tag = tag;
        }

        #endregion

        #region Methods

        private WebAppNfcRecord[] GetRecords()
        {
            if (_records == null)
            {
                // ToArray builds every wrapper at once; a tag with no records yields an empty,
                // non-null array, which is cached like any other.
                _records = _tag.Records.Select(CreateRecord).ToArray();
            }
            return _records;
        }

        private WebAppNfcRecord CreateRecord(NfcRecord record)
        {
            return new WebAppNfcRecord(record);
        }

        #endregion

        #region Properties

        [WebAppInteropObjectProperty("serialNumber")]
        public string SerialNumber { get { return _tag.SerialNumber; } }
        [WebAppInteropObjectProperty("records")]
        public WebAppNfcRecord[] Records { get { return GetRecords(); } }

        #endregion
    }
}
