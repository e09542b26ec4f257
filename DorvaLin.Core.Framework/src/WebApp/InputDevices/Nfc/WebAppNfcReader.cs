/*
 * Exposes an NFC reader to the web page as an input device of type "NFCReader": the interop method
 * "read" awaits one read from the wrapped INfcReader and wraps the resulting tag in a
 * WebAppNfcTag, which presents its serial number and records to the page.
 */
using System.Threading.Tasks;
using DorvaLin.Core.Framework.Common.Devices.Nfc;
using DorvaLin.Core.Framework.WebApp.Interop;

// ReSharper disable once CheckNamespace
namespace DorvaLin.Core.Framework.WebApp.InputDevices.Nfc
{
    public class WebAppNfcReader : IWebAppInputDevice, IWebAppAutoInteropObject
    {
        public const string InputType = "NFCReader";

        private readonly INfcReader _nfcReader;

        #region Construction

        public WebAppNfcReader(INfcReader nfcReader)
        {
            _nfcReader = nfcReader;
        }

        #endregion

        #region Methods

        [WebAppInteropObjectMethod("read")]
        public async Task<WebAppNfcTag> ReadAsync()
        {
            return new WebAppNfcTag(await _nfcReader.ReadAsync());
        }

        #endregion

        #region IWebAppInputDevice members

        public string Type { get { return InputType; } }

        #endregion
    }
}
