using System.Threading;
using System.Threading.Tasks;

namespace DorvaLin.Core.Framework.Common.Devices.Nfc
{
    /// <summary>
    /// The reader of a device without NFC: not available, and reading gives no tag.
    /// </summary>
    public class NullNfcReader : INfcReader
    {
        public bool Available => false;

        public Task<NfcTag> ReadAsync(CancellationToken cancellationToken = default)
        {
            return Task.FromResult<NfcTag>(null);
        }
    }
}
