/*
 * NFC reader with a synchronous Available flag and a cancellable async read that returns an
 * NfcTag.
 */
using System.Threading.Tasks;
using System.Threading;

namespace DorvaLin.Core.Framework.Common.Devices.Nfc
{
    public interface INfcReader
    {
        bool Available { get; }

        Task<NfcTag> ReadAsync(CancellationToken cancellationToken = default);
    }
}
