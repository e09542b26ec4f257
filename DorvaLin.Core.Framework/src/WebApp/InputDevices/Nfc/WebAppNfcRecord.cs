/*
 * Presents one NFC record to the web page as read-only interop properties: the record type as the
 * string form of its Type, the absolute URI (null when the record has no Uri), the MIME type and
 * the payload. The payload is wrapped in a WebAppInteropDataView on first access, and that same
 * view is returned afterwards.
 */
using DorvaLin.Core.Framework.Common.Devices.Nfc;
using DorvaLin.Core.Framework.WebApp.Interop;

// ReSharper disable once CheckNamespace
namespace DorvaLin.Core.Framework.WebApp.InputDevices.Nfc
{
    public class WebAppNfcRecord : IWebAppAutoInteropObject
    {
        private readonly NfcRecord _record;
        private WebAppInteropDataView _payload;

        #region Construction

        public WebAppNfcRecord(NfcRecord record)
        {
            _record = record;
        }

        #endregion

        #region Methods

        private WebAppInteropDataView GetPayload()
        {
            // The view is created only when the page first reads the payload; later reads share
            // the cached instance.
            if (_payload == null)
            {
                _payload = new WebAppInteropDataView(_record.Payload);
            }
            return _payload;
        }

        #endregion

        #region Properties

        [WebAppInteropObjectProperty("recordType")]
        public string RecordType { get { return _record.Type.ToString(); } }
        [WebAppInteropObjectProperty("absoluteUri")]
        public string AbsoluteUri { get { return _record.Uri?.AbsoluteUri; } }
        [WebAppInteropObjectProperty("mimeType")]
        public string MimeType { get { return _record.MimeType; } }
        [WebAppInteropObjectProperty("payload")]
        public WebAppInteropDataView Payload { get { return GetPayload(); } }

        #endregion
    }
}
